// Turns a local-space box into the world-space box around it, for renderer and collider bounds.
namespace UnityEngine
{
	internal static class WorldBounds
	{
		public static Bounds Of(Transform transform, Bounds local)
		{
			Vector3 min = local.min;
			Vector3 max = local.max;
			Bounds world = new Bounds(transform.TransformPoint(min), Vector3.zero);
			for (int i = 1; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
				world.Encapsulate(transform.TransformPoint(corner));
			}
			return world;
		}
	}
}
