/*
 * Describes one downloadable item. The manager calls CreateWebRequest to build a typed
 * UnityWebRequest, sends it, then runs Process to turn the downloaded data into a texture, asset
 * bundle, prefab or dictionary. Subclasses differ mainly in which request kind they build and how
 * Process reads the download handler. Priority orders requests in the manager's queue, and
 * OnComplete is called when the request ends, whether or not it succeeded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Engine;
using UnityEngine.Networking;

public abstract class RemoteAsset : IDisposable, IComparable<RemoteAsset>
{
	public abstract IEnumerator Process();
	
	protected RemoteAsset()
	{
	}
	
	public string Url
	{
		get;
		set;
	}
	
	public int Version
	{
		get;
		set;
	}
	
	public int Priority
	{
		get;
		set;
	}

	public int RetryCount
	{
		get;
		set;
	}

	public UnityWebRequest WWW
	{
		get;
		set;
	}
	
	public Action<RemoteAsset> OnComplete
	{
		get;
		set;
	}

	/// <summary>
	/// Asks Unity's cache whether this Url is stored under this exact Version; a different version
	/// number counts as not cached.
	/// </summary>
	public bool IsCached()
	{
		return Caching.IsVersionCached(Url, Version);
	}

	/// <summary>
	/// Requires CreateWebRequest to have run first, because WWW stays null until then.
	/// </summary>
	public virtual void Dispose()
	{
		WWW.Dispose();
	}

	/// <summary>
	/// Orders ascending by Priority, so after List.Sort the highest priority sits at the end of the
	/// queue, which is where the manager takes requests from.
	/// </summary>
	public int CompareTo(RemoteAsset other)
	{
		return Priority.CompareTo(other.Priority);
	}

	public virtual void CreateWebRequest()
	{
		WWW = UnityWebRequest.Get(Url);
	}
}

public class RemoteTexture : RemoteAsset
{
	public Texture2D Texture
	{
		get;
		set;
	}

	public override void CreateWebRequest()
	{
		WWW = UnityWebRequest.GetTexture(Url);
	}

	public override IEnumerator Process()
	{        	        
        Texture = (WWW.downloadHandler as DownloadHandlerTexture).texture;
		yield return null;
	}

	public override void Dispose()
	{
		Texture = null;
		base.Dispose();
	}
}

public class RemoteAssetBundle : RemoteAsset
{
    public AssetBundle AssetBundle
    {
        get; set;
    }

    public override void CreateWebRequest()
    {
        WWW = UnityWebRequest.GetAssetBundle(Url);
    }

    public override IEnumerator Process()
    {
        AssetBundle = (WWW.downloadHandler as DownloadHandlerAssetBundle).assetBundle;
        yield return null;
    }

    public override void Dispose()
    {
        // Unload(false) frees the bundle but keeps any assets already loaded from it.
        if(AssetBundle != null)
            AssetBundle.Unload(false);
        base.Dispose();
    }
}

public class RemoteLobby : RemoteAsset
{
	public LobbyConfig Config
	{	
		get; 
		set;
	}
	public GameObject LobbyPrefab
	{
		get;
		set;
	}

	public override void CreateWebRequest()
	{
		WWW = UnityWebRequest.GetAssetBundle(Url);
	}

	public override IEnumerator Process()
	{
        if (Config != null)
        {
            // The prefab name is the filename before its first dot, so "Casino.unity3d" gives
            // "Casino"; the filename must contain a dot for Substring to get a valid length.
            var prefabName = Config.Filename.Substring(0, Config.Filename.IndexOf("."));
            var bundle = (WWW.downloadHandler as DownloadHandlerAssetBundle).assetBundle;
            var bundleRequest = bundle.LoadAssetAsync(prefabName);
            yield return bundleRequest;

            LobbyPrefab = bundleRequest.asset as GameObject;

            // The bundle is released as soon as the prefab has been taken from it, and the loaded
            // prefab stays usable.
            bundle.Unload(false);
        }
    }

	public override void Dispose()
	{
		LobbyPrefab = null;
		Config = null;		
		base.Dispose();
	}
}

public class RemoteMachine : RemoteAsset
{
	public BundleDescription Bundle
	{
		get;
		set;
	}
  
	public GameObject Machine
	{
		get;
		set;
	}

	public override void CreateWebRequest()
	{
		WWW = UnityWebRequest.GetAssetBundle(Url);
	}

    public override IEnumerator Process()
    {
		AssetBundle assetBundle = (WWW.downloadHandler as DownloadHandlerAssetBundle).assetBundle;

        if (string.IsNullOrEmpty(Bundle.Name))
        {   // Implied main-asset
            Machine = assetBundle.mainAsset as GameObject;
        }
        else
        {   // Named slot bundles are loaded by their name
            AssetBundleRequest request = assetBundle.LoadAssetAsync(Bundle.Name);
            yield return request;
            Machine = request.asset as GameObject;
        }

        assetBundle.Unload(false);
    }
}

public class RemoteJSON : RemoteAsset
{
	public Dictionary<string, object> Data
	{
		get;
		private set;
	}

	public virtual void CreateWebRequest()
	{
		WWW = UnityWebRequest.Get(Url);
	}

	public override IEnumerator Process()
	{
		// The byte order mark is stripped before parsing, and Data ends up null when the top-level
		// JSON value is not an object.
		string jsonText = Util.RemoveBOMFromData(WWW.downloadHandler.data);
		Data = MiniJSON.Json.Deserialize(jsonText) as Dictionary<string, object>;

		yield return null;
	}
}

public class RemoteBundleConfig : RemoteAsset
{
    public override IEnumerator Process()
    {
        yield break;
    }
}
