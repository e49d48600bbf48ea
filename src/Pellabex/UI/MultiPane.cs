using System.Collections.Generic;
using UnityEngine;

namespace Pellabex.UI
{
	// A pane holding child panes, of which it shows one at a time.
	public class MultiPane : Pane
	{
		// Shows the child pane with the id, initialised with the data, and hides the other child panes.
		public void ChangeTo(string paneId, object data = null)
		{
			Pane target = null;

			foreach (Pane pane in this.ChildPanes)
			{
				if (pane.id == paneId)
				{
					target = pane;
				}
				else
				{
					pane.Hide();
				}
			}

			if (target == null)
			{
				Debug.LogWarning("MultiPane " + this.id + " has no pane " + paneId);
				return;
			}

			target.Open(data);
		}

		// The panes below this one whose nearest MultiPane is this one.
		private List<Pane> ChildPanes
		{
			get
			{
				List<Pane> panes = new List<Pane>();

				foreach (Transform child in this.transform)
				{
					Pane.FindPanes(child, panes);
				}

				return panes.FindAll(pane => pane.ParentMultiPane == this);
			}
		}
	}
}
