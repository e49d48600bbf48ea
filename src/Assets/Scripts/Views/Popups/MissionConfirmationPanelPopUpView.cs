/*
 * Sets up a team confirmation popup. It fills in localised labels and shows the leader's passive
 * ability, plus the external leader's ability when one is given. It then places one shared outlaw
 * card per squad member and one for the external leader, using fixed slot tables for position and
 * scale. The back button, the accept button and a pointer-down all lead to Cancel or Accept. Both
 * of these disable the two buttons, raise their C# event, dispatch a global event string and then
 * destroy the popup's GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MissionConfirmationPanelPopUpView : MonoBehaviour
{
    public delegate void MissionConfirmationPanelPopUpAcceptEventHandler(MissionConfirmationPanelPopUpView source);
    public event MissionConfirmationPanelPopUpAcceptEventHandler OnAccept;
    public delegate void MissionConfirmationPanelPopUpCancelEventHandler(MissionConfirmationPanelPopUpView source);
    public event MissionConfirmationPanelPopUpCancelEventHandler OnCancel;

    public Button backButton;
    public Button acceptButton;

    public Text textHeader;

    public Text textPassiveAbilityLabel;
    public Text textPassiveAbilityName;
    public Text textPassiveAbilityDescription;
    public Text textPassiveAbilityLevel;
    public Text textPassiveAbilityExternalLabel;
    public Text textPassiveAbilityExternalName;
    public Text textPassiveAbilityExternalDescription;

    /// <summary>
    /// Slot tables are indexed 0 to 5: slot 0 is the leader, slots 1 to 4 are the other squad
    /// members in list order, and slot 5 is the external leader. Only the two end slots are scaled
    /// up, to 1.3.
    /// </summary>
    private static readonly float[] OUTLAW_POSITION_X = new float[] { -250, -145, -55, 35, 125, 242 };
    private static readonly float[] OUTLAW_POSITION_Y = new float[] { 105, 105, 105, 105, 105, 105 };
    private static readonly float[] OUTLAW_SCALE = new float[] { 1.3f, 1.0f, 1.0f, 1.0f, 1.0f, 1.3f };

    public void Init(string missionName, int energy, List<UserOutlaw> userSquad, ExternalOutlaw externalLeader)
    {
        textHeader.text = LocalisationManager.Get("confirm_team");
        textPassiveAbilityLabel.text = LocalisationManager.Get("confirm_team_skill");
        textPassiveAbilityExternalLabel.text = LocalisationManager.Get("confirm_team_external_skill");

        // userSquad must contain at least one entry; its first element is the leader, whose
        // ability is shown and whose card goes in slot 0.
        UserOutlaw leader = userSquad[0];
        var passiveAbility = leader.Outlaw._passiveAbility;
        if (passiveAbility != null)
        {
            textPassiveAbilityName.text = LocalisationManager.Get(passiveAbility._nameKey.Id);
            textPassiveAbilityDescription.text = LocalisationManager.Get(passiveAbility._descKey.Id);
            textPassiveAbilityLevel.text = leader.AbilityLevel.ToString();
        }
        else
        {
            // Without a passive ability only the description is replaced, so the name and level
            // texts keep whatever the prefab holds.
            textPassiveAbilityDescription.text = LocalisationManager.Get("no_skill");
        }

        // With no external leader the external ability texts are left exactly as they are in the
        // prefab.
        if (externalLeader != null)
        {
            var passiveAbilityExternal = externalLeader._UserOutlaw.Outlaw._passiveAbility;
            if (passiveAbilityExternal != null)
            {
                textPassiveAbilityExternalName.text = LocalisationManager.Get(passiveAbilityExternal._nameKey.Id);
                textPassiveAbilityExternalDescription.text = LocalisationManager.Get(passiveAbilityExternal._descKey.Id);
            }
            else
            {
                textPassiveAbilityExternalDescription.text = LocalisationManager.Get("no_skill");
            }
        }

        OutlawCardView outlawCardView = null;
        // i counts the non-leader cards placed so far, and the pre-increment starts them at slot
        // 1. The tables hold six slots, so at most five non-leader members have a slot, and the
        // fifth would share slot 5 with the external leader.
        int i = 0;
        foreach (var userOutlaw in userSquad)
        {
            outlawCardView = ViewUtils.InstantiateSharedOutlawCard(userOutlaw, transform);

            // This is a reference comparison, so any entry that is the same object as userSquad[0]
            // goes to slot 0 without advancing i.
            if (userOutlaw == leader)
            {
                outlawCardView.GetComponent<RectTransform>().anchoredPosition = new Vector2(OUTLAW_POSITION_X[0], OUTLAW_POSITION_Y[0]);
                outlawCardView.transform.localScale = new Vector3(OUTLAW_SCALE[0], OUTLAW_SCALE[0], 1);
            }
            else
            {
                ++i;
                outlawCardView.GetComponent<RectTransform>().anchoredPosition = new Vector2(OUTLAW_POSITION_X[i], OUTLAW_POSITION_Y[i]);
                outlawCardView.transform.localScale = new Vector3(OUTLAW_SCALE[i], OUTLAW_SCALE[i], 1);
            }
        }

        if (externalLeader != null)
        {
            outlawCardView = ViewUtils.InstantiateSharedOutlawCard(externalLeader._UserOutlaw, transform);
            outlawCardView.GetComponent<RectTransform>().anchoredPosition = new Vector2(OUTLAW_POSITION_X[5], OUTLAW_POSITION_Y[5]);
            outlawCardView.transform.localScale = new Vector3(OUTLAW_SCALE[5], OUTLAW_SCALE[5], 1);
        }
    }

    private void Disable()
    {
        // The buttons are disabled first because Destroy only takes effect at the end of the
        // frame, and until then the view could still receive taps.
        ViewUtils.SetButtonInteractable(backButton, false);
        ViewUtils.SetButtonInteractable(acceptButton, false);
    }

    private void Cancel()
    {
        Disable();

        // Direct subscribers run before the global dispatch and before the destroy is requested,
        // so they can still read this view.
        if (OnCancel != null)
        {
            OnCancel(this);
        }

        EventManager.DispatchEvent(this, "AreaViewEvent.MISSION_CONFIRMATION_PANEL_CANCEL");

        GameObject.Destroy(this.gameObject);

    }
    private void Accept()
    {
        Disable();

        if (OnAccept != null)
        {
            OnAccept(this);
        }

        EventManager.DispatchEvent(this, "AreaViewEvent.MISSION_CONFIRMATION_PANEL_ACCEPT");

        GameObject.Destroy(this.gameObject);
    }

    public void OnBackButtonClick()
    {
        Cancel();
    }

    public void OnAcceptButtonClick()
    {
        Accept();
    }

    /// <summary>
    /// A pointer-down on this object has the same effect as the back button.
    /// </summary>
    public void OnPointerDown()
    {
        Cancel();
    }

}
