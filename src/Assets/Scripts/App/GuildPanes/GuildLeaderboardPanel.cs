/*
 * Switches a multi-panel between the leaderboard menu and a leaderboard chosen by id. Init opens
 * the menu. The menu and back buttons dispatch CHANGE_LEADERBOARD events naming the sub-panel to
 * show.
 */
using System.Collections.Generic;

public class GuildLeaderboardPanel : GuildMultiPanel {

	public const string MENU_ID = "leaderboard_menu";
	public const string PLAYER_RANK_LEADERBOARD_ID = "leaderboard_player_rank";

	public GuildLeaderboardPanel() {
	}

	private void OnEnable() {
		AddListener("GuildViewEvent.CHANGE_LEADERBOARD", OnChangeLeaderboardTab);
	}

	private void GoToLeaderboard(string leaderboardType) {
		ChangeTo(leaderboardType);
	}

	public override void Init(object data) {
		GoToLeaderboard(MENU_ID);
		OnPanePopulated();
	}

	private void OnChangeLeaderboardTab(object source, Dictionary<string, object> data) {
		// Events without a leaderboardId are ignored.
		if (data.ContainsKey("leaderboardId")) {
			string leaderboardId = data["leaderboardId"] as string;

			GoToLeaderboard(leaderboardId);
		}
	}
}
