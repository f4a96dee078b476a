/*
 * Holds references to the clipped sprite and text mesh of one loading panel entry.
 */
using UnityEngine;

public class LoadingPanelEntry : MonoBehaviour {

	public tk2dClippedSprite Sprite;
	public tk2dTextMesh Text;
}
