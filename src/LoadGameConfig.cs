/*
 * Parses the copy in Resources and uses a saved copy in persistent data instead only if that copy
 * parses and has a higher Version. Whichever wins becomes GameConfig.Instance.
 */
using System;
using System.IO;
using Engine;
using UnityEngine;

// The game's economy: Game.bytes as shipped in Resources, or the copy saved from the web when it is newer.
public class LoadGameConfig : IInitStep
{
	private readonly string m_fileName;

	public LoadGameConfig(string fileName)
	{
		m_fileName = fileName;
	}

	public string Name
	{
		get { return "LoadGameConfig"; }
	}

	public void Execute(Action onComplete, Action<Exception> onFailed)
	{
		// Resources.Load takes a path without an extension, so "Game.bytes" is looked up as
		// "Game".
		TextAsset shipped = Resources.Load<TextAsset>(Path.GetFileNameWithoutExtension(m_fileName));
		GameConfig config = shipped != null ? new GameConfig(new MemoryStream(shipped.bytes)) : null;
		string saved = Path.Combine(Application.persistentDataPath, m_fileName);
		if (File.Exists(saved))
		{
			try
			{
				GameConfig downloaded = new GameConfig(File.OpenRead(saved));
				if (config == null || downloaded.Version > config.Version)
				{
					config = downloaded;
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("Ignoring unreadable " + saved + ": " + e.Message);
			}
		}
		// The step fails only when neither copy was available, and GameConfig.Instance then stays
		// as it was.
		if (config == null)
		{
			onFailed(new FileNotFoundException("No game config", m_fileName));
			return;
		}
		GameConfig.Instance = config;
		onComplete();
	}
}
