/*
 * Downloads a versioned asset bundle through Unity's cache with retries. It then either unloads
 * the bundle at once to warm the cache, or loads an asset from it into Machine and keeps the
 * bundle. LoadBundle starts StartLoadTimer on UnityRunner so each stats event can report the
 * seconds elapsed. Two progress coroutines fill the first half of a LoadingBar during the download
 * and the second half during asset loading. A successful non-warming load registers the loader as
 * SlotLoader.LatestLoader, whose Cleanup later unloads the bundle.
 */
using UnityEngine;
using System.Collections;
using System;
using Engine;
using UnityEngine.Networking;
using System.Collections.Generic;

public class AssetBundleLoader
{
	public UnityEngine.Object Machine;
	public AssetBundle Bundle;

    public UnityWebRequest m_WWW;

	/// <summary>
	/// When set, LoadBundle only fills the cache: it returns early if this version is already
	/// cached, and otherwise unloads the downloaded bundle instead of keeping it, leaving Machine
	/// null.
	/// </summary>
	public bool warmCache;
    
	private int LoadTime;

	/// <summary>
	/// Counts whole seconds from 0 and loops forever, so the caller must stop it, as LoadBundle
	/// does on both of its exits.
	/// </summary>
	public IEnumerator StartLoadTimer()
	{
		LoadTime = 0;
		while (true)
		{
			yield return new WaitForSeconds(1);
			LoadTime++;
		}
	}

    public IEnumerator LoadBundle(string url, int version, string machineName, LoadingBar progressBar = null)
    {      
		Machine = null;

        StatsManager.Instance.LogEvent("MachineLoadStart", new Dictionary<string, object> () { { "machine", machineName }});
		IEnumerator timer = StartLoadTimer();
		UnityRunner.Instance.StartCoroutine(timer);

		while(! Caching.ready)
		{
			yield return null;
		}

		bool cached = Caching.IsVersionCached(url, version);

		if(cached && warmCache)
		{
			UnityRunner.Instance.StopCoroutine(timer);
			yield break;
		}

        // A CRC of 0 asks for no CRC check; the version decides whether Unity may reuse a cached
        // copy.
        m_WWW = UnityWebRequest.GetAssetBundle(url, (uint)version, 0);

        if (progressBar != null)
        {
            UnityRunner.Instance.StartCoroutine(UpdateDownloadProgress(m_WWW, progressBar));
        }

		yield return m_WWW.Send();

		int retryCount = 0;
        bool success = true;
        // Retries while the request failed or gave no bundle. Pass 0 only starts retry 1, passes 1
        // and 2 log MachineLoadRetry and start retries 2 and 3, and the pass with retryCount 3
        // logs MachineLoadFail and breaks, so at most three retries follow the first request. A
        // success inside the body breaks with success set to true.
        while (! m_WWW.IsSuccessfulRequest() || (m_WWW.downloadHandler as DownloadHandlerAssetBundle).assetBundle == null)
		{
			if(retryCount > 0)
			{
				StatsManager.Instance.LogEvent("MachineLoadRetry", new Dictionary<string, object> () { { "machine", machineName }, { "load_time", LoadTime}});
			}

            success = false;

			if(retryCount > 2)
            {
                StatsManager.Instance.LogEvent("MachineLoadFail", new Dictionary<string, object> () { { "machine", machineName }, { "load_time", LoadTime }});
                break;
			}

			retryCount ++;

			Debug.Log("[HTTP FAIL] ATTEMPTING RELOAD " + url + m_WWW.error);

			bool suspectCorrupt = false;

			// No error text but no bundle: the download is treated as corrupt, requested again
			// without a CRC, and suspectCorrupt enables the CRC-matched request below.
			if(m_WWW.error == null)
			{
				Debug.LogError("[HTTP FAIL] EMPTY BUNDLE, SUSPECT CORRUPT " + url);
				m_WWW.Dispose ();
				suspectCorrupt = true;

                m_WWW = UnityWebRequest.GetAssetBundle(url, (uint)version, 0);
			}
			else
			{
				Debug.LogWarning("[HTTP FAIL] RETRYING ON ERROR" + url + ":"+m_WWW.error);
				if(m_WWW.error.Contains ("CRC"))
				{
					// Takes the sixth space-separated word of the error text, drops its dots,
					// parses it as hexadecimal and passes that value as the expected CRC of the
					// next request.
					string[] parts = m_WWW.error.Split(' ');
					uint crc =0;
					crc = System.Convert.ToUInt32 (parts[5].Replace (".", String.Empty), 16);
					Debug.Log("NEW CRC2 IS "+crc);
					m_WWW.Dispose ();

                    m_WWW = UnityWebRequest.GetAssetBundle(url, (uint)version, crc);
				}
				else
				{
					m_WWW.Dispose ();
                    m_WWW = UnityWebRequest.GetAssetBundle(url, (uint)version, 0);
				}
			}
			yield return m_WWW.Send();

			Debug.Log("[HTTP FAIL] RETRYING COMPLETED " + url);

			if(m_WWW.error != null)
			{
				// Only a retry that followed an empty-bundle response gets this extra request; its
				// success ends the loop, and its failure falls through to the while condition.
				if(suspectCorrupt && m_WWW.error.Contains ("CRC"))
				{
					Debug.LogError("[HTTP FAIL] CRC CHECK " + url + m_WWW.error);
					string[] parts = m_WWW.error.Split(' ');
					uint crc =0;
					crc = System.Convert.ToUInt32 (parts[5].Replace (".", String.Empty), 16);
					m_WWW.Dispose ();
                    m_WWW = UnityWebRequest.GetAssetBundle(url, (uint)version, crc);
					yield return m_WWW.Send();
					if(m_WWW.error == null && (m_WWW.downloadHandler as DownloadHandlerAssetBundle).assetBundle != null)
					{
						success = true;
						break;
					}
				}
				else
				{
					Debug.LogWarning("[HTTP FAIL] RETRY HIT ERROR " + url + m_WWW.error);
				}
			}
			else if((m_WWW.downloadHandler as DownloadHandlerAssetBundle).assetBundle != null)
			{
				Debug.Log("[HTTP FAIL] RETRY SUCCEEDED " + (m_WWW.downloadHandler as DownloadHandlerAssetBundle).assetBundle);
                success = true;
                break;
			}
		}

        if (success)
        {
            if (cached)
            {
                StatsManager.Instance.LogEvent("MachineLoadedFromCache", new Dictionary<string, object>() { { "machine", machineName }, { "load_time", LoadTime } });
            }
            else
            {
                StatsManager.Instance.LogEvent("MachineLoadedFromNet", new Dictionary<string, object>() { { "machine", machineName }, { "load_time", LoadTime } });
            }

            if (warmCache)
            {
                Debug.Log("Request was only to warm the cache. Unloading assetBundle");
                (m_WWW.downloadHandler as DownloadHandlerAssetBundle).assetBundle.Unload(true);
            }
            else
            {
                var bundle = (m_WWW.downloadHandler as DownloadHandlerAssetBundle).assetBundle;
                // With no asset name, the bundle's mainAsset is used and the bar jumps to full;
                // otherwise the named asset loads asynchronously and drives the bar's second half.
                if(machineName == string.Empty || machineName == null)
                {
                    Machine = bundle.mainAsset;
                    
                    if(progressBar != null)
                    {
                        progressBar.Value = 1;
                    }
                }
                else
                {
                    var machineLoadRequest = bundle.LoadAssetAsync(machineName);

                    if (progressBar != null)
                    {
                        UnityRunner.Instance.StartCoroutine(UpdateLoadAssetBundleProgress(machineLoadRequest, progressBar));
                    }

                    yield return machineLoadRequest;

                    Machine = machineLoadRequest.asset;
                }

                Bundle = bundle;
                SlotLoader.LatestLoader = this;
            }

            m_WWW.Dispose();
            m_WWW = null;
        }
        
        UnityRunner.Instance.StopCoroutine(timer);
    }

    public IEnumerator UpdateDownloadProgress(UnityEngine.Networking.UnityWebRequest www, LoadingBar progressBar)
    {
        while (!www.isDone)
        {
            // Download maps to 0 to 0.5; downloadProgress 0.6 shows 0.3.
            progressBar.Value = www.downloadProgress * .5f;
            yield return null;
        }
    }

    public IEnumerator UpdateLoadAssetBundleProgress(AssetBundleRequest request, LoadingBar progressBar)
    {
        while (!request.isDone)
        {
            // Asset loading maps to 0.5 to 1; request.progress 0.4 shows 0.7.
            progressBar.Value = .5f + (request.progress * .5f);
            yield return null;
        }
    }

	/// <summary>
	/// Unloads Bundle and destroys every object loaded from it, Machine's asset included; Bundle
	/// must have been set.
	/// </summary>
	public void Cleanup()
	{
		Bundle.Unload(true);
	}
}
