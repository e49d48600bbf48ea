using UnityEngine;

namespace Pellabex.Utils
{
	public static class RectTransformUtils
	{
		// The bounds of child's rect in root's space; with includeChildren, grown to hold the rects of child's active children too.
		public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child, bool includeChildren)
		{
			Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(root, child);

			if (includeChildren)
			{
				foreach (Transform grandChild in child)
				{
					if (grandChild.gameObject.activeSelf)
					{
						Bounds childBounds = RectTransformUtils.CalculateRelativeRectTransformBounds(root, grandChild, true);
						bounds.Encapsulate(childBounds.min);
						bounds.Encapsulate(childBounds.max);
					}
				}
			}

			return bounds;
		}
	}
}
