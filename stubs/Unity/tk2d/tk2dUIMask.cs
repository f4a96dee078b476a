// Stand-in for 2D Toolkit: a UI mask, keeping its depth; building it draws nothing.
using UnityEngine;

public class tk2dUIMask : MonoBehaviour
{
	public float depth = 1f;

	// The mask mesh is made at its depth; the stand-in draws nothing.
	public void Build()
	{
	}
}
