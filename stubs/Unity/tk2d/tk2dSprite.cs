// Stand-in for 2D Toolkit: the plain sprite.
using UnityEngine;

public class tk2dSprite : tk2dBaseSprite
{
	public static GameObject CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, Rect region, Vector2 anchor)
	{
		tk2dSpriteCollectionData data = tk2dSpriteCollectionData.CreateFromTexture(texture, size, new string[] { "Unnamed" }, new Rect[] { region }, new Vector2[] { anchor });
		GameObject go = new GameObject();
		go.AddComponent<tk2dSprite>().SetSprite(data, 0);
		return go;
	}
}
