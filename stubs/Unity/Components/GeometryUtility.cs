// Stand-in for Unity's GeometryUtility: a camera's view box as six planes, and the box-in-view test.
namespace UnityEngine
{
	public static class GeometryUtility
	{
		/// Left, right, bottom, top, near and far planes, normals pointing inwards, for the mapping described in Camera.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Vector3 eye = camera.transform.position;
			Rect pixels = camera.pixelRect;
			float halfWidth = pixels.width / 2f;
			float halfHeight = pixels.height / 2f;
			return new Plane[]
			{
				new Plane(Vector3.right, new Vector3(eye.x - halfWidth, 0f, 0f)),
				new Plane(Vector3.left, new Vector3(eye.x + halfWidth, 0f, 0f)),
				new Plane(Vector3.up, new Vector3(0f, eye.y - halfHeight, 0f)),
				new Plane(Vector3.down, new Vector3(0f, eye.y + halfHeight, 0f)),
				new Plane(Vector3.forward, new Vector3(0f, 0f, eye.z + Camera.NearClipPlane)),
				new Plane(Vector3.back, new Vector3(0f, 0f, eye.z + Camera.FarClipPlane))
			};
		}

		/// True when the box is inside or crosses every plane.
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			Vector3 c = bounds.center;
			Vector3 e = bounds.extents;
			foreach (Plane plane in planes)
			{
				Vector3 n = plane.normal;
				Vector3 farthest = new Vector3(c.x + (n.x >= 0f ? e.x : -e.x), c.y + (n.y >= 0f ? e.y : -e.y), c.z + (n.z >= 0f ? e.z : -e.z));
				if (plane.GetDistanceToPoint(farthest) < 0f)
				{
					return false;
				}
			}
			return true;
		}
	}
}
