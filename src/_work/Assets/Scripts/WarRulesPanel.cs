using UnityEngine;

public class WarRulesPanel : GuildPanel {	
	[SerializeField]
	private WarRulesPanelView view;

	// The rules of the guild's war, or else of the war open for declaring
	public override void Init(object data) {
		User user = AppModel.Instance._User;

		// Active warfare takes priority, and tournament state is not considered.
		view.Init(user.IsInActiveWarfare ? user.Guild.Warfare.War : StaticModelUtils.GetOpenWar());
		OnPanePopulated();
	}
}
