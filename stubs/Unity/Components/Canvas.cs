// Stand-in for Unity's Canvas: holds the render mode and the camera of a camera or world space canvas.
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay,
		ScreenSpaceCamera,
		WorldSpace
	}

	public sealed class Canvas : Behaviour
	{
		[SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
		private Camera m_Camera;

		public RenderMode renderMode
		{
			get { return this.m_RenderMode; }
			set { this.m_RenderMode = value; }
		}

		public Camera worldCamera
		{
			get { return this.m_Camera; }
			set { this.m_Camera = value; }
		}
	}
}
