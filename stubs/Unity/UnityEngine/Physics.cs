// Stand-in for UnityEngine: Physics, Ray and RaycastHit; a raycast tests the rays against the enabled colliders of active objects.
namespace UnityEngine
{
	public struct Ray
	{
		Vector3 rayOrigin;
		Vector3 rayDirection;

		public Ray(Vector3 origin, Vector3 direction)
		{
			rayOrigin = origin;
			rayDirection = direction.normalized;
		}

		public Vector3 origin
		{
			get { return rayOrigin; }
			set { rayOrigin = value; }
		}

		public Vector3 direction
		{
			get { return rayDirection; }
			set { rayDirection = value.normalized; }
		}

		public Vector3 GetPoint(float distance)
		{
			return rayOrigin + rayDirection * distance;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider collider in Object.FindObjectsOfType<Collider>())
			{
				if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0)
				{
					continue;
				}
				float distance;
				// Each collider is hit as its world axis-aligned box, not its own shape as in
				// Unity, and a ray starting inside a box hits it at distance 0, where Unity skips
				// a collider containing the origin.
				if (Intersect(ray, collider.WorldBounds(), out distance) && distance <= maxDistance && (!found || distance < hitInfo.distance))
				{
					hitInfo = new RaycastHit { collider = collider, point = ray.GetPoint(distance), distance = distance };
					found = true;
				}
			}
			return found;
		}

		static bool Intersect(Ray ray, Bounds box, out float distance)
		{
			float near = 0f, far = Mathf.Infinity;
			distance = 0f;
			for (int axis = 0; axis < 3; axis++)
			{
				float origin = ray.origin[axis], direction = ray.direction[axis];
				float min = box.min[axis], max = box.max[axis];
				if (Mathf.Abs(direction) < 1e-8f)
				{
					if (origin < min || origin > max)
					{
						return false;
					}
					continue;
				}
				float t1 = (min - origin) / direction, t2 = (max - origin) / direction;
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
				if (near > far)
				{
					return false;
				}
			}
			distance = near;
			return true;
		}
	}
}
