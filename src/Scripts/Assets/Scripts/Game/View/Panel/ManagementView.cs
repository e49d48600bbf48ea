/*
 * Holds the squad and outlaw buttons on the management panel, sets their localised labels on
 * Start, shows a rooster count on the outlaw button and toggles both buttons together.
 */
using UnityEngine;
using UnityEngine.UI;

public class ManagementView : MonoBehaviour
{
    // Setting
    public Button squadButton;
    public Button outlawButton;

    public Text textSquad;
    public Text textOutlaws;

    public RoosterView outlawButtonRoosterView;

    // Use this for initialization
    void Start() {
        textSquad.text = LocalisationManager.Get("squad_button_label");
        textOutlaws.text = LocalisationManager.Get("outlaw_button_label");

        // The badge count is read once at Start from the MANAGEMENT rooster category and is not
        // refreshed by this class.
        outlawButtonRoosterView.SetCount(RoosterManager.GetRooster(RoosterCategory.MANAGEMENT));
    }

    #region ManagementView members
    public void Disable() {
        ViewUtils.SetButtonInteractable(squadButton, false);
        ViewUtils.SetButtonInteractable(outlawButton, false);
    }

    public void Enable() {
        ViewUtils.SetButtonInteractable(squadButton, true);
        ViewUtils.SetButtonInteractable(outlawButton, true);
    }

    /// <summary>
    /// Matches on GameObject name, checking the squad button first; any other name returns null.
    /// </summary>
    public Button GetButtonByName(string buttonName) {
        if (squadButton.name == buttonName) {
            return squadButton;
        }
        if (outlawButton.name == buttonName) {
            return outlawButton;
        }
        return null;
    }
    #endregion
}
