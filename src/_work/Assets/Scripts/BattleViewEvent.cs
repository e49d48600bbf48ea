/// <summary>
/// Names events raised by battle views, used as string keys in EventManager's handler map; the
/// "BattleViewEvent." prefix keeps them apart from BattleEvent's keys.
/// </summary>
public class BattleViewEvent {	
	public const string EXIT_POP_UP_ACCEPT = "BattleViewEvent.EXIT_POP_UP_ACCEPT";
	public const string EXIT_POP_UP_CANCEL = "BattleViewEvent.EXIT_POP_UP_CANCEL";	
	public const string WORLD_MOVEMENT_COMPLETE = "BattleViewEvent.WORLD_MOVEMENT_COMPLETE";
	public const string OUTLAW_TAP = "BattleViewEvent.OUTLAW_TAP";
	public const string ENEMY_OUTLAW_TAP = "BattleViewEvent.ENEMY_OUTLAW_TAP";
	public const string ENEMY_OUTLAW_DEAD = "BattleViewEvent.ENEMY_OUTLAW_DEAD";
	/// <summary>
	/// The string orders its words as TEXT_INFO rather than INFO_TEXT, so anything matching the raw
	/// value must use this constant rather than rebuild the string from the field name.
	/// </summary>
	public const string INFO_TEXT_ANIMATION_COMPLETE = "BattleViewEvent.TEXT_INFO_ANIMATION_COMPLETE";
	public const string ACTIVE_ABILITY_READY = "BattleViewEvent.ACTIVE_ABILITY_READY";
	public const string ACTIVE_ABILITY_POP_UP_ACCEPT = "BattleViewEvent.ACTIVE_ABILITY_POP_UP_ACCEPT";
	public const string RUN_ACTIVE_ABILITY = "BattleViewEvent.RUN_ACTIVE_ABILITY";
	public const string ACTIVE_ABILITY_POP_UP_CLOSE = "BattleViewEvent.ACTIVE_ABILITY_POP_UP_CLOSE";
	public const string DEFEAT_PANEL_ACCEPT = "BattleViewEvent.DEFEAT_PANEL_ACCEPT";
	public const string DEFEAT_PANEL_CANCEL = "BattleViewEvent.DEFEAT_PANEL_CANCEL";
	public const string LEVEL_UP_REWARD_ANIMATION_COMPLETE = "BattleViewEvent.LEVEL_UP_REWARD_ANIMATION_COMPLETE";
}
