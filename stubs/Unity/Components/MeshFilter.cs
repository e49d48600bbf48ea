// Stand-in for Unity's MeshFilter: holds the shared mesh and the filter's own copy of it.
namespace UnityEngine
{
	public sealed class MeshFilter : Component
	{
		[SerializeField] private Mesh m_Mesh;
		private bool meshInstanced;

		public Mesh sharedMesh
		{
			get { return this.m_Mesh; }
			set
			{
				this.m_Mesh = value;
				this.meshInstanced = false;
			}
		}

		/// The filter's own copy of the shared mesh, made on first use (an empty mesh when there is none), as Unity does.
		public Mesh mesh
		{
			get
			{
				if (!this.meshInstanced)
				{
					Mesh copy = new Mesh();
					if (this.m_Mesh != null)
					{
						copy.name = this.m_Mesh.name + " Instance";
						copy.vertices = this.m_Mesh.vertices == null ? null : (Vector3[])this.m_Mesh.vertices.Clone();
					}
					this.m_Mesh = copy;
					this.meshInstanced = true;
				}
				return this.m_Mesh;
			}
			set
			{
				this.m_Mesh = value;
				this.meshInstanced = true;
			}
		}
	}
}
