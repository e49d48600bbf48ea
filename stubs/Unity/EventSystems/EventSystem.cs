// Stand-in for Unity's EventSystem component: the current one is the last enabled; no input is read.
namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		private void OnEnable()
		{
			current = this;
		}

		private void OnDisable()
		{
			if (current == this)
			{
				current = null;
			}
		}
	}
}
