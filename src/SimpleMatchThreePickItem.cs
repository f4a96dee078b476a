using UnityEngine;

// A match-X pickable: a pick shows its asset; the matching picks light up at the end.
public class SimpleMatchThreePickItem : tk2dUIItem
{
	public tk2dSprite AssetSprite;
	public GameObject MatchObject;

	public string Asset { get; private set; }
	public bool Matched { get; private set; }

	public void Select(string asset)
	{
		Asset = asset;
		if (AssetSprite != null)
		{
			AssetSprite.SetSprite(asset);
		}
	}

	public void Match()
	{
		Matched = true;
		if (MatchObject != null)
		{
			MatchObject.SetActive(true);
		}
	}
}
