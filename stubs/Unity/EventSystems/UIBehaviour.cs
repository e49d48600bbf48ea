// Stand-in for Unity's UIBehaviour: the base of every UI component.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive()
		{
			return this.isActiveAndEnabled;
		}
	}
}
