// Stand-in for Unity's RenderSettings: the scene's fog settings, held; nothing is drawn.
namespace UnityEngine
{
	public static class RenderSettings
	{
		public static bool fog { get; set; }

		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);

		public static float fogStartDistance { get; set; } = 0f;

		public static float fogEndDistance { get; set; } = 300f;
	}
}
