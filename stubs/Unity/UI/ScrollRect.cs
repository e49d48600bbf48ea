// Stand-in for Unity's UI ScrollRect: holds the vertical scroll position, the scroll velocity and the movement settings; nothing scrolls by itself.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		public enum MovementType
		{
			Unrestricted,
			Elastic,
			Clamped
		}

		[SerializeField] private MovementType m_MovementType = MovementType.Elastic;
		[SerializeField] private bool m_Vertical = true;
		private float verticalPosition = 1f;
		private Vector2 m_Velocity;

		public MovementType movementType
		{
			get { return this.m_MovementType; }
			set { this.m_MovementType = value; }
		}

		public bool vertical
		{
			get { return this.m_Vertical; }
			set { this.m_Vertical = value; }
		}

		/// 0 is the bottom of the content, 1 the top (where a list starts).
		public float verticalNormalizedPosition
		{
			get { return this.verticalPosition; }
			set { this.verticalPosition = value; }
		}

		public Vector2 velocity
		{
			get { return this.m_Velocity; }
			set { this.m_Velocity = value; }
		}

		public virtual void StopMovement()
		{
			this.m_Velocity = Vector2.zero;
		}
	}
}
