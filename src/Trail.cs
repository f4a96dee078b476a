using System.Collections.Generic;
using UnityEngine;

// A payline drawn by an object moving along it: while it emits, each frame leaves a point at its
// position, and each point fades after lifeTime. When it stops emitting, the line takes the exact
// shape of the points it had to pass through; once every point has faded, the object goes.
public class Trail : MonoBehaviour
{
	public class Point
	{
		public Vector3 Position;
		public Quaternion Rotation;
		public float TimeCreated;

		public Point(Vector3 position, Quaternion rotation)
		{
			Position = position;
			Rotation = rotation;
			TimeCreated = Time.time;
		}
	}

	public float lifeTime = 1f;
	public bool endEmit;
	public Point[] requiredPoints;

	private readonly List<Point> m_points = new List<Point>();
	private bool m_built;

	public void BuildLine()
	{
		endEmit = true;
		Settle();
	}

	public void Die()
	{
		endEmit = true;
		m_points.Clear();
		Destroy(gameObject);
	}

	private void Settle()
	{
		if (m_built || requiredPoints == null)
		{
			return;
		}
		m_built = true;
		m_points.Clear();
		foreach (Point point in requiredPoints)
		{
			if (point != null)
			{
				m_points.Add(new Point(point.Position, point.Rotation));
			}
		}
	}

	private void Update()
	{
		if (!endEmit)
		{
			if (m_points.Count == 0 || m_points[m_points.Count - 1].Position != transform.position)
			{
				m_points.Add(new Point(transform.position, transform.rotation));
			}
		}
		else
		{
			Settle();
		}
		m_points.RemoveAll(p => Time.time - p.TimeCreated > lifeTime);
		if (endEmit && m_points.Count == 0)
		{
			Destroy(gameObject);
		}
	}
}
