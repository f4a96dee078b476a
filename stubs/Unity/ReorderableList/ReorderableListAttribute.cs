// Stand-in for ReorderableList: ReorderableListAttribute, marks a list field for the inspector's reorderable list (changes nothing at run time).
using UnityEngine;

namespace DigitalRuby.FastLineRenderer
{
	public class ReorderableListAttribute : PropertyAttribute
	{
		public readonly string Tooltip;

		public ReorderableListAttribute(string tooltip)
		{
			Tooltip = tooltip;
		}
	}
}
