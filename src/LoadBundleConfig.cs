using System;
using System.IO;
using UnityEngine;

// The lobby's content: the newest of Bundles.bytes as shipped in Resources, the copy saved from the web and the user's
// own. The lobby looks for a newer one on the web (Util.TryDownloadBundle), once the persisted elements show where it came from.
public class LoadBundleConfig : IInitStep
{
	private readonly string m_fileName;

	public LoadBundleConfig(UnityRunner runner, string fileName)
	{
		m_fileName = fileName;
	}

	public string Name
	{
		get { return "LoadBundleConfig"; }
	}

	public void Execute(Action onComplete, Action<Exception> onFailed)
	{
		TextAsset shipped = Resources.Load<TextAsset>(Path.GetFileNameWithoutExtension(m_fileName));
		BundleConfig config = shipped != null ? new BundleConfig(new MemoryStream(shipped.bytes)) : null;
		PreLobbyLogic.CONFIG_LOADED_FROM = "App";
		string saved = Path.Combine(Application.persistentDataPath, m_fileName);
		if (File.Exists(saved))
		{
			try
			{
				BundleConfig downloaded = new BundleConfig(File.OpenRead(saved));
				if (config == null || downloaded.ConfigVersion > config.ConfigVersion)
				{
					config = downloaded;
					PreLobbyLogic.CONFIG_LOADED_FROM = "Disk";
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("Ignoring unreadable " + saved + ": " + e.Message);
			}
		}
		Engine.User user = UserManager.Instance.User;
		if (config != null && (user.LastBundleConfig == null || config.ConfigVersion > user.LastBundleConfig.ConfigVersion))
		{
			user.LastBundleConfig = config;
		}
		if (user.LastBundleConfig == null)
		{
			onFailed(new FileNotFoundException("No bundle config", m_fileName));
			return;
		}
		onComplete();
	}
}
