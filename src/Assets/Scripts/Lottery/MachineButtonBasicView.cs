/*
 * Basic lottery machine control that lets the player pick from 1 to 10 spins paid in guild tokens.
 * It shows the total cost and turns the play, add and subtract buttons on or off to match the
 * user's balance. Play sends the spin count and resets to one spin.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MachineButtonBasicView : MonoBehaviour
{
	/// <summary>
	/// Upper limit for spins; the add button is turned off once spins reach it.
	/// </summary>
	private const float 			MAX_SPINS = 10;

	public CanvasGroup				canvasGroup;
	public Button 					addSpinButton;
	public Button 					substractSpinButton;
	public Button 					playButton;
	public Text 					textPlayButton;
	public Text 					textGuildTokens;
	public Text						textSpins;
	
	private User 					user;
	private int						basicMachineGuildTokenCost;
	private int 					spins = 1;

	/// <summary>
	/// Reads the user and the cost per spin once, so a later cost change in the admin model is not
	/// seen by this view.
	/// </summary>
	void Awake()
	{
		textPlayButton.text = LocalisationManager.Get("machine_play_btn_label");
		
		var appModel = 				AppModel.Instance;
	
		user = 						appModel._User;
		basicMachineGuildTokenCost = appModel.AdminModel.basicMachineGuildTokenCost;
		
		UpdateUI();
	}
	
	/// <summary>
	/// Example with cost 5, 12 tokens and 2 spins: the total is 10 and the next step is 15, so play
	/// and subtract are on and add is off because 12 &lt; 15.
	/// </summary>
	public void UpdateUI()
	{
		var totalCost = 			spins * basicMachineGuildTokenCost;
		var nextLevelCost = 		(spins + 1) * basicMachineGuildTokenCost;

		textGuildTokens.text = 		totalCost.ToString();
		textSpins.text = 			string.Format("x{0}", spins);
		
		if (user.GuildTokens < totalCost)
			ViewUtils.SetButtonInteractable(playButton, false);
			
		else
			ViewUtils.SetButtonInteractable(playButton, true);
		
		// Subtract is off at one spin and also whenever the current total cannot be paid.
		if (spins == 1 || user.GuildTokens < totalCost)
			ViewUtils.SetButtonInteractable(substractSpinButton, false);
		
		else
			ViewUtils.SetButtonInteractable(substractSpinButton, true);
		
		if (user.GuildTokens < nextLevelCost || spins == MAX_SPINS)
			ViewUtils.SetButtonInteractable(addSpinButton, false);
		
		else
			ViewUtils.SetButtonInteractable(addSpinButton, true);
	}
	
	public void Disable()
	{
		ViewUtils.SetButtonInteractable(addSpinButton, false);
		ViewUtils.SetButtonInteractable(substractSpinButton, false);
		ViewUtils.SetButtonInteractable(playButton, false);
	}
	
	public void Hide()
	{
		canvasGroup.alpha = 			0;
	}
	
	public void Show()
	{
		canvasGroup.alpha = 			1;
	}
	
	public void OnAddSpinButtonClick()
	{
		spins++;
		UpdateUI();
	}
	
	public void OnSubstractSpinButtonClick()
	{
		spins--;
		UpdateUI();
	}
	
	/// <summary>
	/// The spin count is captured before it is reset, so the event carries the count the player
	/// chose. Disable runs after UpdateUI, so every button stays off until UpdateUI is called
	/// again.
	/// </summary>
	public void OnPlayButtonClick()
	{
		var param = 				new Dictionary<string, object>()
		{{"spins", spins}};
		
		spins = 1;
		
		UpdateUI();
		Disable();
		
		EventManager.DispatchEvent(this, "MachineViewEvent.PLAY_BUTTON_BASIC_CLICK", param);
	}
}
