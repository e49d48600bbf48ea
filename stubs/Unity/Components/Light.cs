// Stand-in for Unity's Light and its Flare asset: colour, intensity and flare held; nothing is lit.
namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private float m_Intensity = 1f;
		private Flare m_Flare;

		public Color color
		{
			get { return this.m_Color; }
			set { this.m_Color = value; }
		}

		public float intensity
		{
			get { return this.m_Intensity; }
			set { this.m_Intensity = value; }
		}

		public Flare flare
		{
			get { return this.m_Flare; }
			set { this.m_Flare = value; }
		}
	}

	public sealed class Flare : Object
	{
	}
}
