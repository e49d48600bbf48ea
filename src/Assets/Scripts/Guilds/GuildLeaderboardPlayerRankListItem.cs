/*
 * Leaderboard row for one player that shows name, level, position and a Facebook marker. A click
 * plays a sound and opens the player's card, using guild details when the entry has a guild. The
 * position text, shadow and Facebook icon are each null-checked, so a prefab may leave any of them
 * unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GuildLeaderboardPlayerRankListItem : GuildLeaderboardListItem<PlayerRankLeaderboardEntry> 
{
	[SerializeField] private Text				userNameText;
	[SerializeField] private Text				userLevelText;
	[SerializeField] private Text				positionText;
	[SerializeField] private Image				facebookIcon;
	[SerializeField] private Image				shadow;

	public override void Init(PlayerRankLeaderboardEntry entry)
	{
		leaderboardEntry = 				entry;
		userNameText.text = 			leaderboardEntry.User.Name;

		if (positionText != null)
			positionText.text = 		leaderboardEntry.Position.ToString();

		if (shadow != null)
			shadow.gameObject.SetActive(leaderboardEntry.Position == 4);

		userLevelText.text =			leaderboardEntry.User.Level.ToString();
		
		if (facebookIcon != null)
			facebookIcon.gameObject.SetActive(entry.IsFacebookUser);
	}

	/// <summary>
	/// Init must have stored an entry first, because every field used here is read from
	/// leaderboardEntry.
	/// </summary>
	public override void OnPointerClick(PointerEventData eventData)
	{
		AudioManager.Instance.PlayEffect("sfx_action");
		
		if (leaderboardEntry.Guild != null)
		{
			// With a guild, the card shows the guild's infamy, this user's donation taken from the
			// guild, the user's type cast to GuildUserType, and the guild's id, flag and name.
			ViewUtils.ShowBountyHunterCardPopUp(
				false, leaderboardEntry.User.Name, leaderboardEntry.User.Squad,
				leaderboardEntry.User.Level, leaderboardEntry.Guild.Infamy,
				leaderboardEntry.Guild.GetDonationForUser(leaderboardEntry.User.UserId),
				(GuildUserType)leaderboardEntry.User._Type,
				leaderboardEntry.Guild.Id, leaderboardEntry.Guild.Flag, leaderboardEntry.Guild.Name
			);
		}
		
		else
		{
			// With no guild, the card shows zero infamy and donation, the basic user type and null
			// guild details.
			ViewUtils.ShowBountyHunterCardPopUp(
				false, leaderboardEntry.User.Name, leaderboardEntry.User.Squad,
				leaderboardEntry.User.Level, 0, 0, GuildUserType.GUILD_USER_TYPE_BASIC,
				null, null, null
			);
		}
	}
}
