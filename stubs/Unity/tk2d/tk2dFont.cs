// Stand-in for 2D Toolkit: the font asset, holding its font data.
using UnityEngine;

public class tk2dFont : MonoBehaviour
{
	public tk2dFontData data;
}
