// Stand-in for UnityEngine: Mesh, which holds its vertex data and works out its bounds and normals.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] vertexList = new Vector3[0];
		Vector3[] normalList = new Vector3[0];
		Vector4[] tangentList = new Vector4[0];
		Vector2[] uvList = new Vector2[0];
		Color[] colorList = new Color[0];
		int[] triangleList = new int[0];

		public Bounds bounds { get; set; }

		public Vector3[] vertices
		{
			get { return (Vector3[])vertexList.Clone(); }
			set
			{
				vertexList = value != null ? (Vector3[])value.Clone() : new Vector3[0];
				RecalculateBounds();
			}
		}

		public Vector3[] normals
		{
			get { return (Vector3[])normalList.Clone(); }
			set { normalList = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Vector4[] tangents
		{
			get { return (Vector4[])tangentList.Clone(); }
			set { tangentList = value != null ? (Vector4[])value.Clone() : new Vector4[0]; }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])uvList.Clone(); }
			set { uvList = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}

		public Color[] colors
		{
			get { return (Color[])colorList.Clone(); }
			set { colorList = value != null ? (Color[])value.Clone() : new Color[0]; }
		}

		public int[] triangles
		{
			get { return (int[])triangleList.Clone(); }
			// Indices are not checked against the vertex count here, unlike Unity, which rejects a
			// triangle array that points past the last vertex and logs an error; a bad index then
			// throws only later, in RecalculateNormals.
			set { triangleList = value != null ? (int[])value.Clone() : new int[0]; }
		}

		internal Mesh Copy()
		{
			Mesh copy = new Mesh();
			copy.name = name;
			copy.vertexList = vertexList;
			copy.normalList = normalList;
			copy.tangentList = tangentList;
			copy.uvList = uvList;
			copy.colorList = colorList;
			copy.triangleList = triangleList;
			copy.bounds = bounds;
			return copy;
		}

		public void Clear()
		{
			vertexList = new Vector3[0];
			normalList = new Vector3[0];
			tangentList = new Vector4[0];
			uvList = new Vector2[0];
			colorList = new Color[0];
			triangleList = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (vertexList.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds result = new Bounds(vertexList[0], Vector3.zero);
			foreach (Vector3 vertex in vertexList)
			{
				result.Encapsulate(vertex);
			}
			bounds = result;
		}

		public void RecalculateNormals()
		{
			Vector3[] result = new Vector3[vertexList.Length];
			for (int i = 0; i + 2 < triangleList.Length; i += 3)
			{
				int a = triangleList[i], b = triangleList[i + 1], c = triangleList[i + 2];
				Vector3 face = Vector3.Cross(vertexList[b] - vertexList[a], vertexList[c] - vertexList[a]);
				result[a] += face;
				result[b] += face;
				result[c] += face;
			}
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = result[i].normalized;
			}
			normalList = result;
		}
	}
}
