namespace Pellabex.UI
{
	// A request to show the pane with an id, initialised with some data.
	public class PaneRequest
	{
		public PaneRequest(string paneId, object data)
		{
			this.PaneId = paneId;
			this.Data = data;
		}

		public string PaneId { get; private set; }

		public object Data { get; private set; }
	}
}
