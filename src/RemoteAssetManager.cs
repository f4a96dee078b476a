/*
 * Queues RemoteAsset requests and runs a limited number of downloads at once as coroutines on
 * UnityRunner. Load deduplicates by URL through PendingRequests, adds to OutgoingQueue and
 * schedules ProcessQueue. ProcessQueue moves requests into InFlight and starts LoadAsset for each
 * one. LoadAsset sends the request, processes it, clears the bookkeeping, fires OnComplete and
 * calls ProcessQueue again to fill the freed slot. The static helpers build content URLs from
 * PlatformConstants.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Engine;
using Date = System.DateTime;
using UnityEngine.Networking;

public class RemoteAssetManager
{
	private static int ConcurrentRequests = 6;
	
	private List<RemoteAsset> OutgoingQueue = new List<RemoteAsset>();
	private Dictionary<string, RemoteAsset> PendingRequests = new Dictionary<string, RemoteAsset>();
	private List<RemoteAsset> InFlight = new List<RemoteAsset>();

	public T Load<T>(string url, int version = 0, int priority = 10) where T : RemoteAsset, new()
	{
		// A URL that is already pending returns the existing request, so the version and priority
		// passed here are ignored.
		if(PendingRequests.ContainsKey(url))
			return PendingRequests[url] as T;

		T request = new T {
			Url = url,
			Version = version,
			Priority = priority
		};
	
		PendingRequests.Add(url, request);
		OutgoingQueue.Add(request);
		// Re-sorting after each add keeps the list ascending by priority; for example, priorities
		// 5, 20 and 10 sort to 5, 10, 20, and 20 is taken first.
		OutgoingQueue.Sort();
		
		UnityRunner.Instance.QueueAction(this.ProcessQueue);
		
		return request;
	}
	
	public RemoteLobby LoadLobby(LobbyConfig config)
	{
		string url = PlatformConstants.REMOTE_GAME_BASE + "/Content/" +
				PlatformConstants.GAME_VERSION + "/" + Util.GetPromoPlatform() + "/Lobbies/" + config.Filename;
		int version = config.Version;
				
		RemoteLobby lobby = Load<RemoteLobby>(url, version);
		// Config is assigned after Load returns and is only read once the download finishes; for
		// an already pending URL it replaces the earlier config.
		lobby.Config = config;
		
		return lobby;
	}

	public RemoteMachine LoadMachine(BundleDescription bundle)
	{
		string url = GetBundleUrl(bundle); 				
		int version = bundle.Version;
				
		RemoteMachine machine = Load<RemoteMachine>(url, version);
		machine.Bundle = bundle;
		
		return machine;
	}

    private static string GetPlatformFolder()
    {
        string platform = "Android/";
        return platform;
    }
	public static string GetPlatformUrl(string file)
	{
		string platform = GetPlatformFolder();
				
		return PlatformConstants.REMOTE_GAME_BASE + "/Content/" +
			PlatformConstants.GAME_VERSION + "/" + 
			platform + 
			file;
	}

	public static string GetBundleUrl(BundleDescription bundle)
	{
		string platform = GetPlatformFolder();
				
		return bundle.GetURL(platform,
			PlatformConstants.GAME_VERSION + "/");
	}

	public static string GetLobbyCardUrlBase(BundleDescription bundle, CardSize cardSize, bool addSizeSuffix = true)
	{
		string url = PlatformConstants.REMOTE_GAME_BASE + "/Content/";
		
		url += "LobbyCards/";
		if(cardSize == CardSize.Tall && addSizeSuffix)
		    return url + bundle.Name + "Tall";
		else
		    return url + bundle.Name;
	}

	public static string GetLobbyCardUrl(BundleDescription bundle, CardSize cardSize)
	{
		return GetLobbyCardUrlBase(bundle, cardSize, true) + ".png";
	}

	public static string GetLobbyCardUrlProgressive(BundleDescription bundle, CardSize cardSize)
	{
		return GetLobbyCardUrlBase(bundle, cardSize, true) + "Progressive.png";
	}

	public static string GetLobbyCardUrlPromo(BundleDescription bundle, CardSize cardSize)
	{
		return GetLobbyCardUrlBase(bundle, cardSize, false) + "Promo.png";
	}
	private void ProcessQueue()
	{
		// Keeps starting requests while the in-flight count is at most ConcurrentRequests, each
		// time taking the last, highest-priority entry.
		while (OutgoingQueue.Count > 0 && 
		       InFlight.Count <= ConcurrentRequests)
		{
			int idx = OutgoingQueue.Count - 1;
			RemoteAsset request = OutgoingQueue[idx];
			OutgoingQueue.RemoveAt(idx);
				
			InFlight.Add(request);
			UnityRunner.Instance.StartCoroutine(LoadAsset(request));		
		}
	}
	private IEnumerator LoadAsset(RemoteAsset request)
	{
		request.CreateWebRequest();

		yield return request.WWW.Send();
		// On failure Process is skipped, but the request is still cleaned up and its OnComplete
		// still fires, so listeners must check the result.
		if (UnityWebRequestEx.IsSuccessfulRequest(request.WWW) == false)
		{
			Debug.LogWarning(request.WWW.error + " for " + request.Url);
		}
		else
		{
			yield return UnityRunner.Instance.StartCoroutine(request.Process());
		}
		
		InFlight.Remove(request);
		PendingRequests.Remove(request.Url);

		if(request.OnComplete != null)
		{
			request.OnComplete(request);
			// Clearing the callback makes it fire only once per request.
			request.OnComplete = null;
		}
		
		ProcessQueue();
	}
}
