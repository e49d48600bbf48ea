// Stand-in for Unity's Collider and BoxCollider: world-space bounds from the box's centre, size and transform; nothing collides.
namespace UnityEngine
{
	public class Collider : Component
	{
		/// The world-space box around the collider; a bare collider is the point at its position.
		public Bounds bounds
		{
			get { return WorldBounds.Of(this.transform, this.LocalBox()); }
		}

		internal virtual Bounds LocalBox()
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}
	}

	public sealed class BoxCollider : Collider
	{
		[SerializeField] private Vector3 m_Center = Vector3.zero;
		[SerializeField] private Vector3 m_Size = Vector3.one;

		public Vector3 center
		{
			get { return this.m_Center; }
			set { this.m_Center = value; }
		}

		public Vector3 size
		{
			get { return this.m_Size; }
			set { this.m_Size = value; }
		}

		internal override Bounds LocalBox()
		{
			return new Bounds(this.m_Center, this.m_Size);
		}
	}
}
