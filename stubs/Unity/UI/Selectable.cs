// Stand-in for Unity's UI Selectable: the interactable flag (also ruled by parent CanvasGroups) and the target image.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private Graphic m_TargetGraphic;

		public bool interactable
		{
			get { return this.m_Interactable; }
			set { this.m_Interactable = value; }
		}

		/// The target graphic as an Image; without one set, the Image on the same object, as Unity picks it when the component is added.
		public Image image
		{
			get
			{
				if (this.m_TargetGraphic == null)
				{
					this.m_TargetGraphic = this.GetComponent<Image>();
				}
				return this.m_TargetGraphic as Image;
			}
			set { this.m_TargetGraphic = value; }
		}

		/// Interactable, and every CanvasGroup above it lets interaction through.
		public virtual bool IsInteractable()
		{
			if (!this.m_Interactable)
			{
				return false;
			}
			foreach (CanvasGroup group in this.GetComponentsInParent<CanvasGroup>())
			{
				if (!group.interactable)
				{
					return false;
				}
			}
			return true;
		}

		/// No event system keeps a selection; an input field takes the focus when selected.
		public virtual void Select()
		{
		}
	}
}
