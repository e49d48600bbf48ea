/*
 * Fills the war declaration panel's title, body and action-button texts from localisation keys
 * chosen by the panel mode. It also shows or hides a message area and toggles the action button.
 */
using UnityEngine.UI;
using UnityEngine;

public class WarDeclarationPanelView : MonoBehaviour
{
    public Text textTitle;
    public Text textBody;
    public Button actionButton;
    public Text textAction;

    public GameObject messageContainer;
    public Text textMessage;

    /// <summary>
    /// The tournament argument is only read in TOURNAMENT_REGISTER mode, so other modes may pass
    /// null. A mode without a case leaves all three texts unchanged.
    /// </summary>
    public void Setup(WarDeclarationPanel.Mode mode, SMTournament tournament)
    {
        switch (mode)
        {
            case WarDeclarationPanel.Mode.NO_EVENTS:
                textTitle.text = LocalisationManager.Get("war_declaration_title");
                textBody.text = LocalisationManager.Get("war_no_open_events");
                textAction.text = LocalisationManager.Get("war_no_open_event_button_label");
                break;

            case WarDeclarationPanel.Mode.WAR_DECLARE:
                textTitle.text = LocalisationManager.Get("war_declaration_title");
                textBody.text = LocalisationManager.Get("war_declaration_message");
                textAction.text = LocalisationManager.Get("war_declaration_button_label");
                break;

            case WarDeclarationPanel.Mode.TOURNAMENT_REGISTER:
                // The title comes from the tournament's own name key rather than a fixed key.
                textTitle.text = LocalisationManager.Get(tournament._nameKey.Id);
                textBody.text = LocalisationManager.Get("tournament_register_message");
                textAction.text = LocalisationManager.Get("tournament_register_button_label");
                break;
        }
    }

    public void HideMessage()
    {
        messageContainer.SetActive(false);
    }

    public void ShowMessage(string messageText)
    {
        textMessage.text = messageText;
        messageContainer.SetActive(true);
    }

    public void DisableActionButton()
    {
        ViewUtils.SetButtonInteractable(actionButton, false, false);
    }

    public void EnableActionButton()
    {
        ViewUtils.SetButtonInteractable(actionButton, true, false);
    }
}
