/// <summary>
/// String keys for forge events, used with EventManager's listener map.
/// </summary>
public class ForgeEvent {
	public const string OUTLAW_BUILT = "ForgeEvent.OUTLAW_BUILT";
	public const string OUTLAW_SELECTED = "ForgeEvent.OUTLAW_SELECTED";
	public const string BUILD_STARTED = "ForgeEvent.BUILD_STARTED";
}
