/*
 * Tracks a group of RemoteAssets by hooking each one's OnComplete and counting finished downloads,
 * successful or not, against the number added. A deadline, ten minutes from construction by
 * default, ends IsDownloading.
 */
using System.Collections.Generic;
using System;

public class RemoteDownloadCollection
{	
	private List<RemoteAsset> Assets { get; set; } 
	private DateTime TimeoutDate { get; set; }
    public List<RemoteAsset> LoadedAssets { get; set; }

	public RemoteDownloadCollection(TimeSpan? timeout = null)
	{
		if (timeout == null)
			TimeoutDate = DateTime.Now + TimeSpan.FromMinutes(10);
		else
			TimeoutDate = DateTime.Now + timeout.Value;

		Assets = new List<RemoteAsset>();

        LoadedAssets = new List<RemoteAsset>();
	}
	
	public void Add(RemoteAsset asset)
	{
		asset.OnComplete += OnAssetLoaded;
		Assets.Add(asset);
	}
    private void OnAssetLoaded(RemoteAsset asset)
    {
        LoadedAssets.Add(asset);
    }

    public bool IsDownloading
	{
		get
		{
			return (DateTime.Now < TimeoutDate) && (!DidComplete());
		}
	}

	public bool DidComplete()
	{
		// With no assets added this is true at once, so IsDownloading is false from the start.
		return LoadedAssets.Count >= Assets.Count;
	}
}
