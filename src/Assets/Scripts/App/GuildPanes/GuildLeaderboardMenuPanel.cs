/*
 * Panel that reports itself populated at once and asks the leaderboard container to switch to the
 * player-rank leaderboard.
 */
using System.Collections.Generic;

public class GuildLeaderboardMenuPanel : GuildPanel {

	public GuildLeaderboardMenuPanel() {
	}

	public override void Init(object data) {
		OnPanePopulated();
	}

	public void OnPlayerRankClicked() {
		EventManager.DispatchEvent(this, "GuildViewEvent.CHANGE_LEADERBOARD", new Dictionary<string, object> { { "leaderboardId", "leaderboard_player_rank" } });
	}
}
