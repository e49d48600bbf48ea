// Stand-in for Unity's UI Image: holds the sprite, override sprite and fill amount.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private float m_FillAmount = 1f;
		private Sprite m_OverrideSprite;

		public Sprite sprite
		{
			get { return this.m_Sprite; }
			set { this.m_Sprite = value; }
		}

		/// The sprite shown instead of sprite while set; reads back sprite when none is set.
		public Sprite overrideSprite
		{
			get { return this.m_OverrideSprite != null ? this.m_OverrideSprite : this.m_Sprite; }
			set { this.m_OverrideSprite = value; }
		}

		public float fillAmount
		{
			get { return this.m_FillAmount; }
			set { this.m_FillAmount = Mathf.Clamp01(value); }
		}

		/// Sizes the rectangle to the shown sprite's pixel size, with the anchors brought together as Unity does.
		public virtual void SetNativeSize()
		{
			Sprite shown = this.overrideSprite;
			if (shown == null)
			{
				return;
			}
			RectTransform rt = this.rectTransform;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = new Vector2(shown.rect.width, shown.rect.height);
		}
	}
}
