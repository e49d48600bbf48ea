// Stand-in for Unity's UI Graphic and MaskableGraphic: colour, material, the RectTransform, and cross-fades; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		private static Material defaultGraphicMaterial;

		[SerializeField] private Color m_Color = Color.white;
		private Material m_Material;

		public virtual Color color
		{
			get { return this.m_Color; }
			set { this.m_Color = value; }
		}

		/// The material set on the graphic, or else the UI's shared default material.
		public virtual Material material
		{
			get
			{
				if (this.m_Material != null)
				{
					return this.m_Material;
				}
				if (defaultGraphicMaterial == null)
				{
					defaultGraphicMaterial = new Material();
					defaultGraphicMaterial.name = "Default UI Material";
				}
				return defaultGraphicMaterial;
			}
			set { this.m_Material = value; }
		}

		/// No mask modifies the material, so what is drawn with is the material itself.
		public virtual Material materialForRendering
		{
			get { return this.material; }
		}

		public RectTransform rectTransform
		{
			get { return (RectTransform)this.transform; }
		}

		public CanvasRenderer canvasRenderer
		{
			get { return this.GetComponent<CanvasRenderer>(); }
		}

		/// Sets the canvas renderer's alpha (separate from color) to the target at once; no frames are drawn in between.
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			this.canvasRenderer.SetAlpha(alpha);
		}

		/// Sets the canvas renderer's tint to the target at once, keeping its alpha unless useAlpha.
		public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			CanvasRenderer renderer = this.canvasRenderer;
			if (!useAlpha)
			{
				targetColor.a = renderer.GetAlpha();
			}
			renderer.SetColor(targetColor);
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}
}
