// Stand-in for Unity's UI Text: holds the string, font size and alignment, and estimates the height the text needs.
using System;

namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		[SerializeField] private string m_Text = "";
		[SerializeField] private int m_FontSize = 14;
		[SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;

		public virtual string text
		{
			get { return this.m_Text; }
			set { this.m_Text = value ?? ""; }
		}

		public int fontSize
		{
			get { return this.m_FontSize; }
			set { this.m_FontSize = value; }
		}

		public TextAnchor alignment
		{
			get { return this.m_Alignment; }
			set { this.m_Alignment = value; }
		}

		/// The height of the text wrapped to the rect's width, with no font at hand: each glyph is taken as half the font
		/// size wide and each line as the font size high; empty text needs none.
		public virtual float preferredHeight
		{
			get
			{
				if (this.m_Text.Length == 0)
				{
					return 0f;
				}
				float glyphWidth = this.m_FontSize * 0.5f;
				float width = this.rectTransform.rect.width;
				int perLine = Math.Max(1, (int)Math.Floor(width / glyphWidth));
				int lines = 0;
				foreach (string paragraph in this.m_Text.Split('\n'))
				{
					lines += Math.Max(1, (paragraph.Length + perLine - 1) / perLine);
				}
				return lines * this.m_FontSize;
			}
		}
	}
}
