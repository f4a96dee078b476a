/*
 * Shows a whole texture on a sprite by setting it on the renderer's material and remapping the
 * first four UVs of the shared mesh to 0..1, which affects every user of that mesh.
 */
using UnityEngine;

public static class Tk2dUtil
{
	public static void SwitchToTexture(this tk2dSprite sprite, Texture2D texture)
	{
		if(sprite != null)
		{
			Renderer renderer = sprite.GetComponent<Renderer>();
			MeshFilter meshFilter = sprite.GetComponent<MeshFilter>();
			if(renderer != null && meshFilter != null)
			{
				renderer.material.mainTexture = texture;
				
				Vector2[] mappedUVs = meshFilter.sharedMesh.uv;
				mappedUVs[0] = new Vector2(0, 0);
				mappedUVs[1] = new Vector2(1, 0);
				mappedUVs[2] = new Vector2(0, 1);
				mappedUVs[3] = new Vector2(1, 1);
				meshFilter.sharedMesh.uv = mappedUVs;
			}
		}
	}
}
