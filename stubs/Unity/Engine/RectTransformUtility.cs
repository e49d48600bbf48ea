// Stand-in for Unity's RectTransformUtility. Screen points equal world x and y: the canvas is drawn one world unit to a pixel.
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
		{
			RectTransform rect = child as RectTransform;
			Vector3[] corners = new Vector3[4];
			if (rect == null)
			{
				return new Bounds(root.InverseTransformPoint(child.position), Vector3.zero);
			}
			rect.GetWorldCorners(corners);
			Bounds bounds = new Bounds(root.InverseTransformPoint(corners[0]), Vector3.zero);
			for (int i = 1; i < 4; i++)
			{
				bounds.Encapsulate(root.InverseTransformPoint(corners[i]));
			}
			return bounds;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera camera, out Vector2 localPoint)
		{
			localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
			return true;
		}

		public static Vector2 WorldToScreenPoint(Camera camera, Vector3 worldPoint)
		{
			return new Vector2(worldPoint.x, worldPoint.y);
		}
	}
}
