// Stand-in for 2D Toolkit: a font's data: its line height and its characters (indexed by code), in units.
using UnityEngine;

public class tk2dFontData : MonoBehaviour
{
	public float lineHeight = 1f;
	public tk2dFontChar[] chars = new tk2dFontChar[0];
}
