/*
 * Row whose button dispatches a Facebook friend-invite event with no payload.
 */
using UnityEngine;

public class GuildInviteFriendsListItem : MonoBehaviour
{
	public void OnFacebookButtonClick()
	{
		EventManager.DispatchEvent(this, "FacebookEvent.INVITE_FRIENDS", null);
	}
}
