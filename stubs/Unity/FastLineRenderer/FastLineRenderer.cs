// Stand-in for FastLineRenderer: FastLineRenderer, keeps copies of the lines added (until Reset or their life time ends) and draws nothing; the properties type is the game's own file, so it comes in as T.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.FastLineRenderer
{
	public class FastLineRenderer : MonoBehaviour
	{
		struct Line
		{
			public object Props;
			public bool StartCap;
			public bool EndCap;
		}

		public Material Material;
		public int SortOrderInLayer;
		public bool UseWorldSpace;
		public Vector3 BoundsScale = Vector3.one;

		readonly List<Line> lines = new List<Line>();
		readonly List<Line> pending = new List<Line>();

		public static FastLineRenderer CreateWithParent(GameObject parent, FastLineRenderer template)
		{
			FastLineRenderer renderer = template != null ? Instantiate(template) : new GameObject("FastLineRenderer").AddComponent<FastLineRenderer>();
			renderer.Reset();
			renderer.transform.SetParent(parent != null ? parent.transform : null, false);
			return renderer;
		}

		public void AddLine<T>(T props, bool startCap, bool endCap) where T : class
		{
			pending.Add(new Line { Props = ((dynamic)props).Clone(), StartCap = startCap, EndCap = endCap });
		}

		public void AddLine<T>(T props, IEnumerable<Vector3> points, Action<T> callback, bool startCap = true, bool endCap = true) where T : class
		{
			List<Vector3> list = new List<Vector3>(points);
			for (int i = 1; i < list.Count; i++) AddSegment(props, list[i - 1], list[i], callback, startCap && i == 1, endCap && i == list.Count - 1);
		}

		public void AddLines<T>(T props, IEnumerable<Vector3> points, Action<T> callback, bool startCap = true, bool endCap = true) where T : class
		{
			List<Vector3> list = new List<Vector3>(points);
			for (int i = 1; i < list.Count; i += 2) AddSegment(props, list[i - 1], list[i], callback, startCap, endCap);
		}

		/// <summary>
		/// Apply only moves the pending lines into the kept list; updateBounds is ignored and no
		/// mesh is built.
		/// </summary>
		public void Apply(bool updateBounds = true)
		{
			lines.AddRange(pending);
			pending.Clear();
		}

		public void Reset()
		{
			lines.Clear();
			pending.Clear();
		}

		/// <summary>
		/// Lines are never drawn, only dropped once LifeTime.z &gt; 0 and level time passes x + z;
		/// for example, x=2 and z=3 drop a line after 5 seconds.
		/// </summary>
		void Update()
		{
			float now = Time.timeSinceLevelLoad;
			lines.RemoveAll(line =>
			{
				Vector4 life = ((dynamic)line.Props).LifeTime;
				return life.z > 0 && now > life.x + life.z;
			});
		}

		void AddSegment<T>(T props, Vector3 start, Vector3 end, Action<T> callback, bool startCap, bool endCap) where T : class
		{
			dynamic p = props;
			p.Start = start;
			p.End = end;
			if (callback != null) callback(props);
			AddLine(props, startCap, endCap);
		}
	}
}
