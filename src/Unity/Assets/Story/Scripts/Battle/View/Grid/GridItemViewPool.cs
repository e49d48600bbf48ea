/*
 * A static pool for grid item views. Released views are emptied of effects, unparented,
 * deactivated and queued. GetItem reuses the oldest queued view, or instantiates the prefab when
 * the queue is empty or that view's object was destroyed. Reset drops the queued references
 * without destroying them.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridItemViewPool
{
	private static List<GridItemView> items = new List<GridItemView>();

	public static void Reset()
	{
		items = new List<GridItemView>();
	}

	public static GridItemView GetItem()
	{
		if (items.Count > 0)
		{
			GridItemView gridItemView = items[0];
			// Unity's == null also holds for an object that has been destroyed.
			if (gridItemView == null)
			{
				items.RemoveAt(0);
				return CreateNew();
			}
			gridItemView.gameObject.SetActive(true);
			items.Remove(gridItemView);
			return gridItemView;
		}
		return CreateNew();
	}

	private static GridItemView CreateNew()
	{
		return GameObjectUtils.InstantiatePrefab<GridItemView>("Battle/BattleGridItem", "BattleGridItem");
	}

	public static void ReleaseItem(GridItemView item)
	{
		item.Release();
		item.transform.SetParent(null);
		item.gameObject.SetActive(false);
		items.Add(item);
	}
}
