// Stand-in for Unity's event data handed to the pointer handlers: the pointer's screen position.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		/// Where the pointer is on the screen, in pixels.
		public Vector2 position { get; set; }
	}
}
