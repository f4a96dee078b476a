/*
 * Holds the single current cross-promotion, loaded from a platform-specific remote JSON file.
 * GetCrossPromoImage delivers a placement's image as a one-sprite collection, and
 * TriggerCrossPromo logs the click and opens the promo's URL. GetCrossPromotion returns null until
 * Init has run and its load has completed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class CrossPromotionManager
{
	private const string ConfigFile = "CrossPromotion.txt";

	private static CrossPromotion current;

	public static void Init()
	{
		RemoteJSON config = new RemoteAssetManager().Load<RemoteJSON>(RemoteAssetManager.GetPlatformUrl(ConfigFile));
		config.OnComplete += asset =>
		{
			// Data without an "id" clears the current promotion rather than keeping an earlier
			// one.
			current = config.Data != null && config.Data.ContainsKey("id") ? new CrossPromotion(config.Data) : null;
		};
	}

	public static CrossPromotion GetCrossPromotion()
	{
		return current;
	}

	public static void GetCrossPromoImage(CrossPromotion promo, CrossPromotion.Placement placement, Action<tk2dSpriteCollectionData> callback)
	{
		string url;
		// With no promo, no entry for the placement or an empty URL, the callback is never called.
		if (promo == null || !promo.Placements.TryGetValue(placement, out url) || string.IsNullOrEmpty(url))
		{
			return;
		}
		RemoteTexture image = Util.LoadAndCacheImage(null, url);
		// A texture already present is handed over at once; otherwise the callback waits for the
		// download and is skipped if the download ends with no texture.
		if (image.Texture != null)
		{
			callback(ToSprite(image.Texture));
			return;
		}
		image.OnComplete += asset =>
		{
			if (image.Texture != null)
			{
				callback(ToSprite(image.Texture));
			}
		};
	}

	public static void TriggerCrossPromo(CrossPromotion promo, CrossPromotion.Placement placement)
	{
		if (promo == null)
		{
			return;
		}
		StatsManager.Instance.LogEvent("CrossPromoClick", new Dictionary<string, object>
		{
			{ "promoID", promo.Id },
			{ "source", placement.ToString() }
		});
		if (!string.IsNullOrEmpty(promo.Url))
		{
			Util.OpenURL(promo.Url);
		}
	}

	private static tk2dSpriteCollectionData ToSprite(Texture2D texture)
	{
		// One sprite named "Image" spans the whole texture with its anchor at the centre, e.g.
		// (128, 64) for a 256×128 image.
		return tk2dSpriteCollectionData.CreateFromTexture(texture, tk2dSpriteCollectionSize.PixelsPerMeter(32), new string[] { "Image" },
			new Rect[] { new Rect(0, 0, texture.width, texture.height) },
			new Vector2[] { new Vector2(texture.width / 2f, texture.height / 2f) });
	}
}
