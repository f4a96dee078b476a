// Stand-in for 2D Toolkit: the clipped sprite, keeping its clip rectangle (0..1 of the sprite).
using UnityEngine;

public class tk2dClippedSprite : tk2dBaseSprite
{
	[SerializeField]
	private Rect _clipRect = new Rect(0, 0, 1, 1);

	public Rect ClipRect
	{
		get { return _clipRect; }
		set { _clipRect = value; }
	}
}
