using UnityEngine;

public class WarRulesPanel : GuildPanel {	
	[SerializeField]
	private WarRulesPanelView view;
}
