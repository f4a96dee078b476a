// Stand-in for 2D Toolkit: one sprite of a collection: its name and bounds (center, size).
using UnityEngine;

[System.Serializable]
public class tk2dSpriteDefinition
{
	public string name;
	public Vector3[] boundsData = new Vector3[] { Vector3.zero, new Vector3(1, 1, 0) };
	public Vector3[] untrimmedBoundsData = new Vector3[] { Vector3.zero, new Vector3(1, 1, 0) };

	public Bounds GetBounds()
	{
		return new Bounds(boundsData[0], boundsData[1]);
	}

	public Bounds GetUntrimmedBounds()
	{
		return new Bounds(untrimmedBoundsData[0], untrimmedBoundsData[1]);
	}
}
