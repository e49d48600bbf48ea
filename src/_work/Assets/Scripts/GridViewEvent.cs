/// <summary>
/// String keys for grid view events, from item down and up through drag and fall processing, for
/// EventManager's dispatch and listeners.
/// </summary>
public class GridViewEvent {
	public const string ITEM_DOWN = "GridViewEvent.ITEM_DOWN";
	public const string ITEM_UP = "GridViewEvent.ITEM_UP";
	public const string SWITCH = "GridViewEvent.SWITCH";
	public const string DRAG_COMPLETE = "GridViewEvent.DRAG_COMPLETE";
	public const string DRAG_FAILED = "GridViewEvent.DRAG_FAILED";
	public const string FALL_PROCESSING_COMPLETE = "GridViewEvent.FALL_PROCESSING_COMPLETE";
}
