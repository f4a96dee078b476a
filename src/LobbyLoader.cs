/*
 * Downloads a lobby background asset bundle through Unity's cache and pulls one GameObject out of
 * it. The constructor stores the config. Load is a coroutine that must run to its end before
 * LobbyBG is read. IsCached and Load both build their URL with GetAssetUrl, so the cache check
 * matches the download.
 */
using System;
using System.Collections;
using Engine;
using UnityEngine.Networking;

public class LobbyLoader
{
    public LobbyLoader(LobbyConfig lobbyConfig)
    {
        LobbyConfig = lobbyConfig;
    }

    public UnityWebRequest Request { get; private set; }
    public UnityEngine.GameObject LobbyBG { get; private set; }
    public LobbyConfig LobbyConfig { get; private set; }
    public UnityEngine.AssetBundle Asset { get; private set; }

    public bool IsCached()
    {
        return UnityEngine.Caching.IsVersionCached(GetAssetUrl(), LobbyConfig.Version);
    }

    public IEnumerator Load()
    {
        // Waits one frame at a time until Unity's cache is ready, because the versioned request
        // below goes through it.
        while (!UnityEngine.Caching.ready)
        {
            yield return null;
        }

        Request = UnityWebRequest.GetAssetBundle(GetAssetUrl(), (uint)LobbyConfig.Version);
        yield return Request.Send();

        Asset = ((DownloadHandlerAssetBundle) Request.downloadHandler).assetBundle;

        // A failed or empty download leaves Asset and LobbyBG null.
        if (Asset != null)
        {
            // The prefab name is the filename up to its first dot, so "beach.unity3d" gives
            // "beach". The filename must contain a dot for this to work.
            var prefabName = LobbyConfig.Filename.Substring(0, LobbyConfig.Filename.IndexOf("."));
            var prefabRequest = Asset.LoadAssetAsync(prefabName);
            yield return prefabRequest;

            LobbyBG = prefabRequest.asset as UnityEngine.GameObject;
            // Unload(false) frees the bundle but keeps objects already loaded from it, so LobbyBG
            // stays usable.
            Asset.Unload(false);
        }
    }

    public string GetAssetUrl()
    {
        return PlatformConstants.REMOTE_GAME_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/" +
               Util.GetPromoPlatform() + "/Lobbies/" + LobbyConfig.Filename;
    }
}
