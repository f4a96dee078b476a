// Stand-in for UnityEngine: GUIText, an on-screen text that keeps its text and material and draws nothing.
namespace UnityEngine
{
	public class GUIText : Behaviour
	{
		Material textMaterial;

		public string text = string.Empty;

		public Material material
		{
			get
			{
				if (textMaterial == null)
				{
					textMaterial = new Material((Shader)null);
				}
				return textMaterial;
			}
			set { textMaterial = value; }
		}
	}
}
