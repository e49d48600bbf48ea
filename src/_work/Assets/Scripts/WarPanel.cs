using UnityEngine;

public class WarPanel : GuildMultiPanel {
	public Pellabex.UI.MultiPane innerPane;

	public override void Init(object data) {
		// Increase responsiveness when switching to the war screen from 
		// DECK_PANEL or from LOADING_PANEL at startup, load the the panel that
		// corresponds to the state of the player in the game.
		User user = AppModel.Instance._User;
		
		// Participation is checked first, so an active tournament wins over an active warfare.
		if (user.IsInActiveParticipation) {
			innerPane.ChangeTo("tournament_home_panel");
		} else if (user.IsInActiveWarfare) {
			innerPane.ChangeTo("war_home_panel");
		} else {
			innerPane.ChangeTo("war_declaration_panel");
		}

		OnPanePopulated();
	}
}
