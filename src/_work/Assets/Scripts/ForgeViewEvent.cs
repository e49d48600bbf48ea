/// <summary>
/// String keys for forge view events, passed to EventManager's dispatch and listener calls.
/// </summary>
public class ForgeViewEvent {
	public const string PANEL_EXPANDED = "ForgeViewEvent.PANEL_EXPANDED";
	public const string PANEL_COLLAPSED = "ForgeViewEvent.PANEL_COLLAPSED";
	public const string XP_FILL_ANIMATION_COMPLETE = "ForgeViewEvent.XP_FILL_ANIMATION_COMPLETE";
}
