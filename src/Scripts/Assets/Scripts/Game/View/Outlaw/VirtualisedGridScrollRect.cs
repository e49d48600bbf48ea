using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// A scroll rect over a grid of list items, kept in order; UpdateItems shows the content of every item.
public class VirtualisedGridScrollRect : ScrollRect
{
	private readonly List<VirtualisedListItem> items = new List<VirtualisedListItem>();

	public void AddItem(VirtualisedListItem item)
	{
		this.items.Add(item);
	}

	public void RemoveItem(VirtualisedListItem item)
	{
		this.items.Remove(item);
	}

	// Adds the items of the components in the list's order, which becomes their order in the grid.
	public void AddItems<T>(List<T> components) where T : Component
	{
		foreach (T component in components)
		{
			this.items.Add(component.GetComponent<VirtualisedListItem>());
			component.transform.SetAsLastSibling();
		}
	}

	// Hides the content of every item and empties the list, so the items can be added again in a new order.
	public void DisableAllItems()
	{
		foreach (VirtualisedListItem item in this.items)
		{
			item.HideAllChildren();
		}

		this.items.Clear();
	}

	public void UpdateItems()
	{
		foreach (VirtualisedListItem item in this.items)
		{
			item.ShowAllChildren();
		}
	}
}
