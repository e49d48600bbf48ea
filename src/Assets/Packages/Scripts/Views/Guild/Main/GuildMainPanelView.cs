/*
 * The guild's main info panel, extending GuildInfoPanelViewBase with edit and leave buttons, an
 * optional invite-friends row and a Facebook group button. SetupUI records whether editing is
 * allowed, which requires being both a guild user and the owner, and shows the leave button only
 * to guild users. Enable and Disable extend the base versions by also toggling these buttons and
 * the guild user rows.
 */
using UnityEngine.UI;
using UnityEngine;

public class GuildMainPanelView : GuildInfoPanelViewBase
{
    [SerializeField]
    private Button editButton;
    [SerializeField]
    private Button leaveButton;
    [SerializeField]
    private GameObject inviteFriendsListItemPrefab;
    [SerializeField]
    private Button facebookGroupButton;
    [SerializeField]
    private Text facebookGroupButtonLabel;

    private GameObject inviteFriendsListItem;
    private bool canEdit;

    public override void SetupUI(bool isGuildUser, bool isGuildOwner)
    {
        // canEdit is kept so that later calls to EnableEditButton, such as from Enable, cannot
        // unlock editing for a non-owner.
        canEdit = isGuildUser && isGuildOwner;

        if (canEdit)
        {
            EnableEditButton();
        }
        else
        {
            DisableEditButton();
        }

        leaveButton.gameObject.SetActive(isGuildUser);
    }

    public void DisableEditButton()
    {
        ViewUtils.SetButtonInteractable(editButton, false);
    }

    public void EnableEditButton()
    {
        if (canEdit)
        {
            ViewUtils.SetButtonInteractable(editButton, true);
        }
    }

    public void DisableLeaveButton()
    {
        ViewUtils.SetButtonInteractable(leaveButton, false);
    }

    public void EnableLeaveButton()
    {
        ViewUtils.SetButtonInteractable(leaveButton, true);
    }

    public void AddInviteFriendsEntry()
    {
        if (inviteFriendsListItem == null)
        {
            // The row is created once under userPanelContainer, and repeat calls do nothing while
            // it exists.
            inviteFriendsListItem = GameObjectUtils.InstantiatePrefab(inviteFriendsListItemPrefab, "InviteFriends", userPanelContainer);
        }
    }

    public void RemoveInviteFriendsEntry()
    {
        Destroy(inviteFriendsListItem);
        inviteFriendsListItem = null;
    }

    public override void Disable()
    {
        base.Disable();
        DisableEditButton();
        DisableLeaveButton();
        DisableGuildUsers();
    }

    public override void Enable()
    {
        base.Enable();
        EnableEditButton();
        EnableLeaveButton();
        EnableGuildUsers();
    }

    public override void ClearAllData()
    {
        base.ClearAllData();
        // Dropping the reference lets AddInviteFriendsEntry create a fresh row next time.
        inviteFriendsListItem = null;
    }

    public void HideFacebookButtons()
    {
        facebookGroupButton.gameObject.SetActive(false);
    }
}
