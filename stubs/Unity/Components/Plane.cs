// Stand-in for Unity's Plane: a normal and a distance from the origin, and the signed distance of a point.
namespace UnityEngine
{
	public struct Plane
	{
		private Vector3 m_Normal;
		private float m_Distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			this.m_Normal = inNormal.normalized;
			this.m_Distance = -Vector3.Dot(this.m_Normal, inPoint);
		}

		public Vector3 normal
		{
			get { return this.m_Normal; }
		}

		/// Signed: positive on the side the normal points to.
		public float GetDistanceToPoint(Vector3 point)
		{
			return Vector3.Dot(this.m_Normal, point) + this.m_Distance;
		}
	}
}
