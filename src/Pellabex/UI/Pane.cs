using System.Collections.Generic;
using UnityEngine;

namespace Pellabex.UI
{
	// A screen part shown by id: shown with data, it is initialised with that data and becomes interactable once populated.
	public class Pane : MonoBehaviour
	{
		// The pane id that MultiPane.ChangeTo and PaneNavigator.RequestPane look for.
		public string id;

		// Fills the pane from the data it was shown with; a pane that loads nothing is populated at once.
		public virtual void Init(object data)
		{
			this.OnPanePopulated();
		}

		// Called by a pane when its content is in place.
		protected void OnPanePopulated()
		{
			this.Enable();
		}

		public virtual void Enable()
		{
			CanvasGroup group = this.GetComponent<CanvasGroup>();

			if (group != null)
			{
				group.interactable = true;
			}
		}

		public virtual void Disable()
		{
			CanvasGroup group = this.GetComponent<CanvasGroup>();

			if (group != null)
			{
				group.interactable = false;
			}
		}

		public void Show()
		{
			this.gameObject.SetActive(true);
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);
		}

		// Shows the pane, not interactable until Init has populated it.
		internal void Open(object data)
		{
			this.Show();
			this.Disable();
			this.Init(data);
		}

		// The nearest MultiPane above this pane, or null.
		internal MultiPane ParentMultiPane
		{
			get
			{
				if (this.transform.parent == null)
				{
					return null;
				}

				MultiPane[] found = this.transform.parent.GetComponentsInParent<MultiPane>(true);

				return found.Length > 0 ? found[0] : null;
			}
		}

		// Adds every pane on the object and below it, active or not.
		internal static void FindPanes(Transform root, List<Pane> panes)
		{
			panes.AddRange(root.GetComponents<Pane>());

			foreach (Transform child in root)
			{
				Pane.FindPanes(child, panes);
			}
		}
	}
}
