using UnityEngine;

// The game's ad hooks: no ad network is linked, so a hook is logged and no ad is shown.
public class AdManager
{
	private static AdManager instance;
	private bool preloaded;

	public static AdManager Instance
	{
		get { return instance ?? (instance = new AdManager()); }
	}

	public bool LoadedLobbyOnce { get; set; }

	public void PreloadAds()
	{
		preloaded = true;
		Debug.Log("[Ads] preload");
	}

	public void TriggerAdHook(string hook, bool interstitial = false)
	{
		Debug.Log("[Ads] hook " + hook + (interstitial ? " (interstitial)" : string.Empty) + (preloaded ? string.Empty : ", nothing preloaded"));
	}
}
