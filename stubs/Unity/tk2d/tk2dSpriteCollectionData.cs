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

	public static tk2dSpriteCollectionData CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, string[] names, Rect[] regions, Vector2[] anchors)
	{
		return tk2dRuntime.SpriteCollectionGenerator.CreateFromTexture(texture, size, names, regions, anchors);
	}
}
