using UnityEngine;

// The win animation a generic machine shares between its symbols: it wears the art of the symbol it plays for.
public class GenericSymbolVFX : MonoBehaviour
{
	public tk2dBaseSprite SymbolSprite;

	public void SetSymbolSprite(tk2dSpriteCollectionData collection, string spriteName)
	{
		tk2dBaseSprite sprite = SymbolSprite != null ? SymbolSprite : GetComponentInChildren<tk2dBaseSprite>();
		if (sprite != null)
		{
			sprite.SetSprite(collection, spriteName);
		}
	}
}
