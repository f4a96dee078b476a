// Stand-in for UnityEngine: MeshFilter, which holds the mesh of its object.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		Mesh ownMesh;

		public Mesh sharedMesh;

		public Mesh mesh
		{
			get
			{
				if (ownMesh == null || ownMesh != sharedMesh)
				{
					ownMesh = sharedMesh != null ? sharedMesh.Copy() : new Mesh();
					sharedMesh = ownMesh;
				}
				return ownMesh;
			}
			set
			{
				ownMesh = value;
				sharedMesh = value;
			}
		}
	}
}
