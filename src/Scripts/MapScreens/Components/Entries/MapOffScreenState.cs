// Where a map marker's target is while it is out of the view.
public enum MapOffScreenState
{
	OffScreenAtTop,
	OffScreenAtBottom,
	Below = OffScreenAtBottom
}
