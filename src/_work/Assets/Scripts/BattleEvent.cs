/// <summary>
/// Names battle events as string keys for EventManager, each prefixed with "BattleEvent." so they
/// cannot collide with same-named constants in other classes; handlers get details from the data
/// dictionary passed at dispatch.
/// </summary>
public class BattleEvent {
	public const string ACTION_COMPLETE = "BattleEvent.ACTION_COMPLETE";
	public const string ENEMY_ACTION_COMPLETE = "BattleEvent.ENEMY_ACTION_COMPLETE";
	public const string OUTLAW_DROP = "BattleEvent.OUTLAW_DROP";
	public const string OIL_DROP = "BattleEvent.OIL_DROP";
	public const string COBALT_DROP = "BattleEvent.COBALT_DROP";
	public const string VICTORY = "BattleEvent.VICTORY";
	public const string DEFEAT = "BattleEvent.DEFEAT";
	public const string LOW_HEALTH = "BattleEvent.LOW_HEALTH";
	public const string GOOD_HEALTH = "BattleEvent.GOOD_HEALTH";
	public const string ON_TIPS_CLOSE = "BattleEvent.ON_TIPS_CLOSE";
}
