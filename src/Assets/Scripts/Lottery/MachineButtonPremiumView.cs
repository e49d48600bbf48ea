/*
 * Premium lottery machine control that shows the cobalt cost read once in Awake and dispatches an
 * event when play is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class MachineButtonPremiumView : MonoBehaviour
{
	public CanvasGroup              canvasGroup;
	public Text                     textCobalt;
	public Text						textPlayButton;
	public Button					playButton;

	private int                     premiumMachineCobaltCost;

	void Awake()
	{
		textPlayButton.text = LocalisationManager.Get("machine_play_btn_label");
		 
		premiumMachineCobaltCost = AppModel.Instance.AdminModel.premiumMachineCobaltCost;
		textCobalt.text = premiumMachineCobaltCost.ToString();
		
		UpdateUI();
	}

	/// <summary>
	/// Only turns the play button back on; the displayed cost is not read again.
	/// </summary>
	public void UpdateUI()
	{
		ViewUtils.SetButtonInteractable(playButton, true);
	}
	
	public void Disable()
	{
		ViewUtils.SetButtonInteractable(playButton, false);
	}
	
	/// <summary>
	/// Changes only the canvas group alpha, so hidden controls can still take input.
	/// </summary>
	public void Hide()
	{
		canvasGroup.alpha = 0;
	}
	
	public void Show()
	{
		canvasGroup.alpha = 1;
	}
	
	public void OnPlayButtonClick()
	{
		EventManager.DispatchEvent(this, "MachineViewEvent.PLAY_BUTTON_PREMIUM_CLICK", null);
	}
}
