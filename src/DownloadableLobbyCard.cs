/*
 * A lobby card that shows the download progress of its machine's asset bundle. A static map from
 * machine name to loader is shared by all cards, so a card created later can tell that a download
 * is running. ShowDownloadProgress registers the loader and polls its progress each frame;
 * EndDownloadProgress removes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DownloadableLobbyCard : MonoBehaviour
{
	public static Dictionary<string, AssetBundleLoader> loaders = new Dictionary<string, AssetBundleLoader>();

	public LoadingBar DownloadProgressBar;

	public string MachineName { get; set; } = "";

	protected AssetBundleLoader loader;

	public bool IsRemoteDownloading()
	{
		// MachineName defaults to empty rather than null, so a card that was never named looks up
		// the empty key.
		return MachineName != null && loaders.ContainsKey(MachineName) && loaders[MachineName] != null;
	}

	public void ShowDownloadProgress(AssetBundleLoader bundleLoader)
	{
		loader = bundleLoader;
		if (MachineName != null)
		{
			loaders[MachineName] = bundleLoader;
		}
		// The bar is only driven while the card is active, because a coroutine can't start on an
		// inactive object.
		if (DownloadProgressBar != null && gameObject.activeInHierarchy)
		{
			DownloadProgressBar.gameObject.SetActive(true);
			StartCoroutine(UpdateDownloadProgress(bundleLoader));
		}
	}

	public void EndDownloadProgress(string machineName)
	{
		loaders.Remove(machineName);
		if (machineName == MachineName)
		{
			// Clearing loader makes the polling loop exit on its next frame.
			loader = null;
			if (DownloadProgressBar != null)
			{
				DownloadProgressBar.gameObject.SetActive(false);
			}
		}
	}

	private IEnumerator UpdateDownloadProgress(AssetBundleLoader bundleLoader)
	{
		while (loader == bundleLoader && DownloadProgressBar != null)
		{
			// Progress reads 0 until the loader has its web request.
			DownloadProgressBar.Value = bundleLoader.m_WWW != null ? bundleLoader.m_WWW.downloadProgress : 0f;
			yield return null;
		}
	}
}
