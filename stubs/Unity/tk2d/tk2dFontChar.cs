// Stand-in for 2D Toolkit: one character of a font: how far it moves the pen.
[System.Serializable]
public class tk2dFontChar
{
	public float advance;
}
