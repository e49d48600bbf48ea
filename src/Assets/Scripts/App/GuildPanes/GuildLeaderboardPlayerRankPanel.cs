/*
 * Player-rank leaderboard that marks each entry as the current user or as a Facebook friend. After
 * every page response it fills the separate user entry with the current user and the rank
 * userIndex + 1.
 */
using System.Collections.Generic;

public class GuildLeaderboardPlayerRankPanel : GuildLeaderboardPanelBase<PlayerRankLeaderboardEntry, GuildLeaderboardPlayerRankView, GuildLeaderboardPlayerRankListItem> {

	public GuildLeaderboardPlayerRankPanel() {
	}

	protected override void OnCallLeaderboardPlayerRankServiceSuccess(Dictionary<string, object> data) {
		base.OnCallLeaderboardPlayerRankServiceSuccess(data);

		view.SetUserEntry(userIndex + 1, user);
	}

	protected override void InitialiseEntry(PlayerRankLeaderboardEntry playerRankLeaderboardEntry) {
		playerRankLeaderboardEntry.IsCurrentUser = playerRankLeaderboardEntry.User.UserId == user.Id;
		// When the user has no friend-id list, no entry is marked as a friend.
		playerRankLeaderboardEntry.IsFacebookUser = user.FacebookFriendIds != null ? user.FacebookFriendIds.Contains(playerRankLeaderboardEntry.User.UserId) : false;
	}
}
