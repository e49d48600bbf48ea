// Stand-in for Unity's TextMesh (3D text): holds the string.
namespace UnityEngine
{
	public sealed class TextMesh : Component
	{
		[SerializeField] private string m_Text = "";

		public string text
		{
			get { return this.m_Text; }
			set { this.m_Text = value ?? ""; }
		}
	}
}
