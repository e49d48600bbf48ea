namespace Pellabex.UI
{
	// The top pane of a screen: a MultiPane that holds the screen's panes.
	public class PaneContainer : MultiPane
	{
	}
}
