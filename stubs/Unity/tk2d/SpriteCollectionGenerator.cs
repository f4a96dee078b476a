// Stand-in for 2D Toolkit: builds a sprite collection at run time from regions of a texture.
using UnityEngine;

namespace tk2dRuntime
{
	public static class SpriteCollectionGenerator
	{
		// Anchors are in pixels from the region's top left corner; bounds are in units of the given size.
		public static tk2dSpriteCollectionData CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, string[] names, Rect[] regions, Vector2[] anchors)
		{
			GameObject go = new GameObject("SpriteFromTexture");
			tk2dSpriteCollectionData data = go.AddComponent<tk2dSpriteCollectionData>();
			float ppm = size.pixelsPerMeter;
			data.textures = new Texture[] { texture };
			data.spriteDefinitions = new tk2dSpriteDefinition[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				Rect r = regions[i];
				Vector3 center = new Vector3((r.width / 2f - anchors[i].x) / ppm, (anchors[i].y - r.height / 2f) / ppm, 0);
				Vector3 extent = new Vector3(r.width / ppm, r.height / ppm, 0);
				data.spriteDefinitions[i] = new tk2dSpriteDefinition
				{
					name = names[i],
					boundsData = new Vector3[] { center, extent },
					untrimmedBoundsData = new Vector3[] { center, extent }
				};
			}
			return data;
		}
	}
}
