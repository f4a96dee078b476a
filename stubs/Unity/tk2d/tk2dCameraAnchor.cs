// Stand-in for 2D Toolkit: an anchor to a point of a camera's view, keeping its camera and anchor point.
using UnityEngine;

public class tk2dCameraAnchor : MonoBehaviour
{
	[SerializeField]
	private tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.UpperLeft;
	[SerializeField]
	private Camera anchorCamera;

	public tk2dBaseSprite.Anchor AnchorPoint
	{
		get { return anchor; }
		set { anchor = value; }
	}

	public Camera AnchorCamera
	{
		get { return anchorCamera; }
		set { anchorCamera = value; }
	}
}
