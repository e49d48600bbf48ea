/*
 * A chat row for one pending join request. Init stores the requesting user's id and shows the
 * header text. The accept and decline handlers each dispatch a guild event carrying that id under
 * the "userId" key, and then leave both buttons non-interactable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GuildChatJoinRequestListItem : MonoBehaviour, IChatListItem
{
    [SerializeField] private Text textHeader;
    [SerializeField] private Button acceptButton;
    [SerializeField] private Button declineButton;
    public string UserId { get; private set; }

    public void Init(string userId, string headerText)
    {
        UserId = userId;
        textHeader.text = headerText;
    }

    private void Disable()
    {
        ViewUtils.SetButtonInteractable(acceptButton, false);
        ViewUtils.SetButtonInteractable(declineButton, false);
    }

    public void OnAcceptButtonClick()
    {
        var eventParameters = new Dictionary<string, object>()
        {
            {"userId", UserId }
        };

        EventManager.DispatchEvent(this, "GuildEvent.JOIN_REQUEST_ACCEPTED", eventParameters);
        // Both buttons are disabled after the event is sent, so further clicks on this row send
        // neither event again.
        Disable();
    }

    public void OnDeclineButtonClick()
    {
        var eventParameters = new Dictionary<string, object>()
        {
            {"userId", UserId }
        };

        EventManager.DispatchEvent(this, "GuildEvent.JOIN_REQUEST_DECLINED", eventParameters);
        Disable();
    }
}
