// Stand-in for Unity's renderers: Renderer (material, bounds, shadow and probe settings), SpriteRenderer, MeshRenderer; nothing is drawn.
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] private Material m_Material;
		private bool materialInstanced;
		private bool enabledFlag = true;

		public bool enabled
		{
			get { return this.enabledFlag; }
			set { this.enabledFlag = value; }
		}

		public Material sharedMaterial
		{
			get { return this.m_Material; }
			set
			{
				this.m_Material = value;
				this.materialInstanced = false;
			}
		}

		/// The renderer's own copy of the shared material, made on first use as Unity does.
		public Material material
		{
			get
			{
				if (!this.materialInstanced && this.m_Material != null)
				{
					Material copy = new Material(this.m_Material);
					copy.name = this.m_Material.name + " (Instance)";
					this.m_Material = copy;
					this.materialInstanced = true;
				}
				return this.m_Material;
			}
			set
			{
				this.m_Material = value;
				this.materialInstanced = true;
			}
		}

		public bool receiveShadows { get; set; } = true;

		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

		public bool useLightProbes { get; set; } = true;

		public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;

		/// The world-space box around what is drawn: the corners of the local bounds through the transform.
		public Bounds bounds
		{
			get { return WorldBounds.Of(this.transform, this.LocalBounds()); }
		}

		internal virtual Bounds LocalBounds()
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private Color m_Color = Color.white;

		public Sprite sprite
		{
			get { return this.m_Sprite; }
			set { this.m_Sprite = value; }
		}

		public Color color
		{
			get { return this.m_Color; }
			set { this.m_Color = value; }
		}

		internal override Bounds LocalBounds()
		{
			return this.m_Sprite != null ? this.m_Sprite.bounds : base.LocalBounds();
		}
	}

	public sealed class MeshRenderer : Renderer
	{
		/// The box around the vertices of the mesh in the MeshFilter beside it.
		internal override Bounds LocalBounds()
		{
			MeshFilter filter = this.GetComponent<MeshFilter>();
			Mesh mesh = filter != null ? filter.sharedMesh : null;
			if (mesh == null || mesh.vertices == null || mesh.vertices.Length == 0)
			{
				return base.LocalBounds();
			}
			Vector3[] vertices = mesh.vertices;
			Bounds box = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices)
			{
				box.Encapsulate(v);
			}
			return box;
		}
	}
}
