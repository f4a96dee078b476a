// Stand-in for UnityEngine: Renderer, which keeps its materials, order and visibility and draws nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material instanceMaterial;

		/// <summary>
		/// A plain field here, where Unity's Renderer.enabled is a property.
		/// </summary>
		public bool enabled = true;
		public int sortingOrder;
		public Material sharedMaterial;

		public Material material
		{
			get
			{
				if (instanceMaterial == null || instanceMaterial != sharedMaterial)
				{
					instanceMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
					sharedMaterial = instanceMaterial;
				}
				return instanceMaterial;
			}
			set
			{
				instanceMaterial = value;
				sharedMaterial = value;
			}
		}

		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Mesh mesh = filter != null ? filter.sharedMesh : null;
				if (mesh == null)
				{
					return new Bounds(transform.position, Vector3.zero);
				}
				Bounds local = mesh.bounds;
				Bounds world = new Bounds(transform.TransformPoint(local.min), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z);
					world.Encapsulate(transform.TransformPoint(corner));
				}
				return world;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}
}
