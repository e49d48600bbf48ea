using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Pellabex.UI
{
	// A MultiPane with a button per child pane: a tab's button shows the pane whose id is the tab's id.
	public class TabContainer : MultiPane
	{
		[Serializable]
		public class Tab
		{
			public string id;
			public Button button;
		}

		public List<Tab> tabs;

		private void Awake()
		{
			foreach (Tab tab in this.tabs)
			{
				string paneId = tab.id;
				tab.button.onClick.AddListener(() => this.ChangeTo(paneId));
			}
		}

		public void ShowAllTabs()
		{
			foreach (Tab tab in this.tabs)
			{
				tab.button.gameObject.SetActive(true);
			}
		}

		// Shows every tab's button except those of the ids.
		public void ShowAllTabsBut(params string[] ids)
		{
			foreach (Tab tab in this.tabs)
			{
				tab.button.gameObject.SetActive(Array.IndexOf(ids, tab.id) < 0);
			}
		}

		// Hides every tab's button except those of the ids.
		public void HideAllButtonsBut(params string[] ids)
		{
			foreach (Tab tab in this.tabs)
			{
				tab.button.gameObject.SetActive(Array.IndexOf(ids, tab.id) >= 0);
			}
		}

		public void EnableAllTabs()
		{
			foreach (Tab tab in this.tabs)
			{
				tab.button.interactable = true;
			}
		}

		// Makes every tab's button but those of the ids not interactable.
		public void DisableAllTabsBut(params string[] ids)
		{
			foreach (Tab tab in this.tabs)
			{
				tab.button.interactable = Array.IndexOf(ids, tab.id) >= 0;
			}
		}
	}
}
