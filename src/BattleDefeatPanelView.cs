/*
 * Defeat confirmation panel: Init fills the message and button labels, and either button locks
 * both buttons, dispatches its accept or cancel event, then destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleDefeatPanelView : MonoBehaviour {

    public Button acceptButton;
    public Button cancelButton;
    public Text textContent;
    public Text textAccept;
    public Text textCancel;

	public void Init(string contentText, string cobaltText) {
        textContent.text = contentText;
        textAccept.text = cobaltText;
        textCancel.text = LocalisationManager.Get( "no" );
    }

    private void Disable() {
        ViewUtils.SetButtonInteractable(acceptButton, false, false);
        ViewUtils.SetButtonInteractable(cancelButton, false, false);
    }

    private void Enable() {
        ViewUtils.SetButtonInteractable(acceptButton, true, false);
        ViewUtils.SetButtonInteractable(cancelButton, true, false);
    }

	public void OnAcceptButtonClick() {
        // Unity destroys the object only at the end of the frame, so the buttons are locked first
        // to block a second click until then.
        Disable();
        EventManager.DispatchEvent(this, "BattleViewEvent.DEFEAT_PANEL_ACCEPT", null);
        Destroy(gameObject);
    }

    public void OnCancelButtonClick() {
        Disable();
        EventManager.DispatchEvent(this, "BattleViewEvent.DEFEAT_PANEL_CANCEL", null);
        Destroy(gameObject);
    }
}
