// Stand-in for Unity's Animator: the controller and its clips are absent art, so a played state's clip lasts no time and
// ends at once with the end event this game's clips carry: On<state>AnimationComplete, sent to the object. The state the
// controller enters first (defaultState, from the prefab's data) plays when the animator starts.
namespace UnityEngine
{
	public class Animator : Behaviour
	{
		[SerializeField] private string defaultState;

		private void Start()
		{
			if (!string.IsNullOrEmpty(this.defaultState))
			{
				this.Play(this.defaultState);
			}
		}

		public void Play(string stateName)
		{
			this.gameObject.SendMessage("On" + stateName + "AnimationComplete", SendMessageOptions.DontRequireReceiver);
		}
	}
}
