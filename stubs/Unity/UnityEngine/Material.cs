// Stand-in for UnityEngine: Material, which keeps its shader, colour, texture, values and keywords.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, float> floats = new Dictionary<string, float>();
		/// <summary>
		/// Keywords are stored but never read; Unity also offers DisableKeyword and
		/// IsKeywordEnabled.
		/// </summary>
		HashSet<string> keywords = new HashSet<string>();

		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : string.Empty;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
			floats = new Dictionary<string, float>(source.floats);
			keywords = new HashSet<string>(source.keywords);
		}

		public void SetFloat(string propertyName, float value)
		{
			floats[propertyName] = value;
		}

		public float GetFloat(string propertyName)
		{
			float value;
			return floats.TryGetValue(propertyName, out value) ? value : 0f;
		}

		public void EnableKeyword(string keyword)
		{
			keywords.Add(keyword);
		}
	}
}
