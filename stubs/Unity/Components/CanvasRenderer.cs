// Stand-in for Unity's CanvasRenderer: holds the tint and alpha that UI cross-fades set; nothing is drawn.
namespace UnityEngine
{
	public sealed class CanvasRenderer : Component
	{
		private Color tint = Color.white;

		public Color GetColor()
		{
			return this.tint;
		}

		public void SetColor(Color color)
		{
			this.tint = color;
		}

		public float GetAlpha()
		{
			return this.tint.a;
		}

		public void SetAlpha(float alpha)
		{
			this.tint.a = alpha;
		}
	}
}
