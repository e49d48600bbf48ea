using System.Collections.Generic;
using UnityEngine;

namespace Pellabex.UI
{
	// Shows a pane by id wherever it is among the loaded objects, through the MultiPanes above it.
	public class PaneNavigator
	{
		private static PaneNavigator instance;

		public static PaneNavigator Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new PaneNavigator();
				}

				return instance;
			}
		}

		public void RequestPane(PaneRequest request)
		{
			Pane pane = this.FindPane(request.PaneId);

			if (pane == null)
			{
				Debug.LogWarning("PaneNavigator: no pane " + request.PaneId);
				return;
			}

			this.ShowPane(pane, request.Data);
		}

		// A pane under a MultiPane is shown by its MultiPane, which is first shown itself if hidden.
		private void ShowPane(Pane pane, object data)
		{
			MultiPane parent = pane.ParentMultiPane;

			if (parent == null)
			{
				pane.Open(data);
				return;
			}

			if (!parent.gameObject.activeInHierarchy)
			{
				this.ShowPane(parent, null);
			}

			parent.ChangeTo(pane.id, data);
		}

		// Looks under the root of every active object, so panes that are hidden are found too.
		private Pane FindPane(string paneId)
		{
			HashSet<Transform> roots = new HashSet<Transform>();

			foreach (Transform transform in Object.FindObjectsOfType<Transform>())
			{
				roots.Add(transform.root);
			}

			List<Pane> panes = new List<Pane>();

			foreach (Transform root in roots)
			{
				Pane.FindPanes(root, panes);
			}

			return panes.Find(pane => pane.id == paneId);
		}
	}
}
