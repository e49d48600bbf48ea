// Stand-in for Unity's Animator: with no controller asset present there are no states, so playing one changes nothing.
namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public void Play(string stateName)
		{
		}
	}
}
