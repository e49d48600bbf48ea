// Stand-in for Unity's UI LayoutElement: holds the sizes a layout group would read; -1 means unset, as in Unity.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		/// <summary>
		/// Unlike Unity's LayoutElement, setting a size here rebuilds no layout.
		/// </summary>
		[SerializeField] private float m_MinHeight = -1f;
		[SerializeField] private float m_PreferredWidth = -1f;
		[SerializeField] private float m_PreferredHeight = -1f;

		public virtual float minHeight
		{
			get { return this.m_MinHeight; }
			set { this.m_MinHeight = value; }
		}

		public virtual float preferredWidth
		{
			get { return this.m_PreferredWidth; }
			set { this.m_PreferredWidth = value; }
		}

		public virtual float preferredHeight
		{
			get { return this.m_PreferredHeight; }
			set { this.m_PreferredHeight = value; }
		}
	}
}
