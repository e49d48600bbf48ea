using UnityEngine;

namespace Pellabex.Utils
{
	public static class TransformExtensions
	{
		// Destroys every child object of the transform.
		public static void RemoveAllChildren(this Transform transform)
		{
			transform.gameObject.RemoveAllChildren();
		}
	}
}
