// Stand-in for UnityEngine: Collider and BoxCollider, which keep their shape and answer Physics.Raycast.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;

		public Bounds bounds
		{
			get { return WorldBounds(); }
		}

		/// <summary>
		/// Empty box at the transform position; Unity's covers the collider's shape.
		/// </summary>
		internal virtual Bounds WorldBounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override Bounds WorldBounds()
		{
			Vector3 half = size * 0.5f;
			Bounds world = new Bounds(transform.TransformPoint(center - half), Vector3.zero);
			for (int i = 1; i < 8; i++)
			{
				Vector3 corner = center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
				world.Encapsulate(transform.TransformPoint(corner));
			}
			return world;
		}
	}
}
