// Stand-in for UnityEngine: LayerMask, a bit mask of layers, with Unity's built-in layer names.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

		// Layers past Unity's built-in ones are the project's own: each new name takes the next free user layer (8..31).
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (s_Names)
			{
				int layer = s_Names.IndexOf(layerName);
				if (layer < 0 && s_Names.Count < 32)
				{
					s_Names.Add(layerName);
					layer = s_Names.Count - 1;
				}
				return layer;
			}
		}
	}
}
