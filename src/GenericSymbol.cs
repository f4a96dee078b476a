/*
 * Resolves each sprite name to the first art set that contains it, else to the base ArtSet.
 */
using System.Collections.Generic;

// A symbol of a generic machine, whose art is spread over several sprite collections.
public class GenericSymbol : SimpleSymbol
{
	public List<tk2dSpriteCollectionData> ArtSets = new List<tk2dSpriteCollectionData>();

	public tk2dSpriteCollectionData GetCollectionWithSprite(string spriteName)
	{
		foreach (tk2dSpriteCollectionData collection in ArtSets)
		{
			// A lookup result of -1 means the sprite is not in this collection; null collections
			// are skipped.
			if (collection != null && collection.GetSpriteIdByName(spriteName, -1) != -1)
			{
				return collection;
			}
		}
		return ArtSet;
	}

	public void SetOriginalSpriteSymbolVisibility(bool visible)
	{
		if (Sprite != null)
		{
			Sprite.gameObject.SetActive(visible);
		}
	}

	protected override void SetSprite(tk2dSpriteCollectionData collection, string spriteName)
	{
		// The passed collection is used only when the search returns null, that is, when no art
		// set matches and ArtSet itself is null.
		base.SetSprite(GetCollectionWithSprite(spriteName) ?? collection, spriteName);
	}
}
