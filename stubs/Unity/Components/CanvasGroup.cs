// Stand-in for Unity's CanvasGroup: holds the group's alpha and whether the UI under it is interactable.
namespace UnityEngine
{
	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] private float m_Alpha = 1f;
		[SerializeField] private bool m_Interactable = true;

		public float alpha
		{
			get { return this.m_Alpha; }
			set { this.m_Alpha = Mathf.Clamp01(value); }
		}

		public bool interactable
		{
			get { return this.m_Interactable; }
			set { this.m_Interactable = value; }
		}
	}
}
