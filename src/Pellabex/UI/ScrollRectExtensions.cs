using UnityEngine;
using UnityEngine.UI;

namespace Pellabex.UI
{
	// Scrolls a vertical ScrollRect so that an item of its content (the item's parent) sits in the middle of the view, or as near as the content allows.
	public static class ScrollRectExtensions
	{
		public static void ScrollToItem(this ScrollRect scrollRect, Component item)
		{
			scrollRect.verticalNormalizedPosition = ScrollRectExtensions.PositionOfItem(scrollRect, item);
		}

		public static void AnimateToItem(this ScrollRect scrollRect, Component item, float duration)
		{
			float position = ScrollRectExtensions.PositionOfItem(scrollRect, item);

			Go.to(scrollRect, duration, new GoTweenConfig().floatProp("verticalNormalizedPosition", position));
		}

		// The vertical normalized position (1 top, 0 bottom) that centres the item in the ScrollRect's rect.
		private static float PositionOfItem(ScrollRect scrollRect, Component item)
		{
			RectTransform content = (RectTransform)item.transform.parent;
			Rect contentRect = content.rect;
			Rect viewRect = ((RectTransform)scrollRect.transform).rect;
			Bounds itemBounds = RectTransformUtility.CalculateRelativeRectTransformBounds(content, item.transform);

			float scrollableHeight = contentRect.height - viewRect.height;
			float fromTop = contentRect.yMax - itemBounds.center.y - viewRect.height / 2f;

			return scrollableHeight > 0f ? 1f - Mathf.Clamp01(fromTop / scrollableHeight) : 1f;
		}
	}
}
