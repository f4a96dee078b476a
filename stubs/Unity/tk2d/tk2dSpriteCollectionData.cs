// Stand-in for 2D Toolkit: a sprite collection, holding its textures and sprite definitions and finding them by name.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
	public Texture[] textures = new Texture[0];

	public int Count
	{
		get { return spriteDefinitions.Length; }
	}

	public int GetSpriteIdByName(string name)
	{
		return GetSpriteIdByName(name, 0);
	}

	public int GetSpriteIdByName(string name, int defaultValue)
	{
		for (int i = 0; i < spriteDefinitions.Length; i++)
		{
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
			{
				return i;
			}
		}
		return defaultValue;
	}

	internal int AddSprite(string name)
	{
		tk2dSpriteDefinition[] defs = new tk2dSpriteDefinition[spriteDefinitions.Length + 1];
		System.Array.Copy(spriteDefinitions, defs, spriteDefinitions.Length);
		defs[spriteDefinitions.Length] = new tk2dSpriteDefinition { name = name };
		spriteDefinitions = defs;
		return defs.Length - 1;
	}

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
