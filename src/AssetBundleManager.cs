/*
 * A persistent singleton component that resolves bundle download URLs and versions from
 * ConfigManager's bundle descriptions and checks Unity's cache for them. Once per session, it also
 * downloads the game data file from the remote content folder. Instance finds an existing
 * component or creates a GameObject for one, and Awake and Start keep that object across scene
 * loads. Lookups by machine name are linear searches over ConfigManager.Instance.Bundles.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using Engine;
using System;
using System.Linq;
using UnityEngine.Networking;
using System.Collections.Generic;

public class AssetBundleManager : MonoBehaviour
{
	private readonly string platformFolder = "Android" + "/";
	
    // maps a bundle to the WWW object the download is using
    private readonly Dictionary<BundleDescription, WWW> CurrentDownloads;

    private static AssetBundleManager instance = null;

    public event Action OnLoadError;
    public bool PromotedDownloadFailure = false;
    public static AssetBundleManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(AssetBundleManager)) as AssetBundleManager;
                if (instance == null)
                    instance = new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>();
            }
            return instance;
        }
    }

    private AssetBundleManager()
    {
        CurrentDownloads = new Dictionary<BundleDescription, WWW>();
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

	void Start()
	{
        DontDestroyOnLoad(gameObject);
	}

    public void DownloadNewData()
    {
        StartCoroutine(DownloadNewGameDataAndLobbyCards());
    }

	/// <summary>
	/// Set before the request starts, so a failed download is not tried again this session; a call
	/// made while offline leaves it false, so a later call can still try.
	/// </summary>
	bool attemptedDownloadThisSession = false;

    public IEnumerator DownloadNewGameDataAndLobbyCards()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable &&
			! attemptedDownloadThisSession)
        {
			attemptedDownloadThisSession = true;
		
            // download game bytes from server
            using (UnityWebRequest gamewww = UnityWebRequest.Get(PlatformConstants.REMOTE_GAME_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/Game.bytes"))
            {
                yield return gamewww.Send();
                if (gamewww.IsSuccessfulRequest())
                {
                    // The same bytes are saved to persistentDataPath and read from this stream for
                    // the version number, so the saved file matches the version that is reported.
                    Stream s = new MemoryStream(gamewww.downloadHandler.data);
                    Debug.Log("Game file loaded from Net");

                    //save the web data
                    System.IO.File.WriteAllBytes(Application.persistentDataPath + "/" + PreLobbyLogic.DISK_GAME_BYTES_NAME, gamewww.downloadHandler.data);

                    //and see what version we have
                    GameConfigTracker gameConfigTracker = GameObject.Find("GameConfigTracker").GetComponent<GameConfigTracker>();
                    int webVersion = GameConfig.FindVersionNumber(s);
                    gameConfigTracker.addExtraInfo("Found web version: " + webVersion);
                }
            }
        }
    }

    /// <summary>
    /// Reports whether the configured version of the named bundle is in Unity's cache, not whether
    /// it is loaded in memory; an unknown name gives false.
    /// </summary>
    public bool IsMachineLoaded(string name)
    {
        BundleDescription desc = ConfigManager.Instance.Bundles.Find(b => b.Name == name);
        
        if (desc != null)
        {
            string bundleUrl = GetBundleUrl(desc);
            return Caching.IsVersionCached(bundleUrl, desc.Version);
        }

        return false;
    }

    /// <summary>
    /// Returns the progress of the first CurrentDownloads entry whose description has this name, or
    /// 0 when none has.
    /// </summary>
    public float GetProgress(string name)
    {
        foreach (BundleDescription desc in CurrentDownloads.Keys)
        {
            if (desc.Name == name)
            {
                return CurrentDownloads[desc].progress;
            }
        }
        return 0;
    }
    
    /// <summary>
    /// Every URL uses the Android platform folder and a folder named for the game version.
    /// </summary>
    public static string GetBundleUrl(BundleDescription bundle)
    {
        return bundle.GetURL("Android/", PlatformConstants.GAME_VERSION + "/");
    }

	public static string GetMachineBundleUrl(string machineName)
	{
        BundleDescription desc = ConfigManager.Instance.Bundles.Find(b => b.Name == machineName);
		
        if (desc == null)
        {
            Debug.LogError("Couldnt find bundle description for slot " + machineName);
			return null;
        }

        return GetBundleUrl(desc);
	}

    /// <summary>
    /// An unknown name logs an error and falls back to version 1 rather than failing.
    /// </summary>
    public static uint GetMachineBundleVersion(string machineName)
    {
        BundleDescription desc = ConfigManager.Instance.Bundles.Find(b => b.Name == machineName);
		
        if (desc == null)
        {
            Debug.LogError("Couldnt find bundle description for slot " + machineName);
			return 1;
        }
        
        return (uint)desc.Version;
    }
}
