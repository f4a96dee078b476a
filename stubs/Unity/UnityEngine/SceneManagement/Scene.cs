// Stand-in for UnityEngine.SceneManagement: Scene, a loaded scene's name and build index.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly string m_Name;
		readonly int m_BuildIndex;

		internal Scene(int buildIndex, string name)
		{
			m_BuildIndex = buildIndex;
			m_Name = name;
		}

		public string name { get { return m_Name; } }
		public int buildIndex { get { return m_Name == null ? -1 : m_BuildIndex; } }

		public bool IsValid() { return m_Name != null; }

		/// <summary>
		/// Scenes compare equal by name alone in this stub, while Unity compares their internal
		/// scene handles.
		/// </summary>
		public static bool operator ==(Scene a, Scene b) { return a.m_Name == b.m_Name; }
		public static bool operator !=(Scene a, Scene b) { return a.m_Name != b.m_Name; }
		public override bool Equals(object other) { return other is Scene s && s == this; }
		public override int GetHashCode() { return m_Name == null ? 0 : m_Name.GetHashCode(); }
	}
}
