/*
 * A lazily created single instance holds the modifier list, which Init and LoadFromWeb both fill
 * through Load. Init zeroes InterventionModifier and reads the file under the app's persistent
 * data path if that file exists. LoadFromWeb is a coroutine that fetches the file from the remote
 * game base.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using UnityEngine;
using UnityEngine.Networking;

// The machines' modifiers that the remote config sets beside the events', and the RTP adjustment an intervention sets.
public class MachineModifierManager
{
	private const string FileName = "MachineModifiersConfig.txt";
	private static MachineModifierManager instance;
	private List<Modifier> modifiers = new List<Modifier>();

	public static MachineModifierManager Instance
	{
		get { return instance ?? (instance = new MachineModifierManager()); }
	}

	public float InterventionModifier { get; set; }

	public void Init()
	{
		InterventionModifier = 0f;
		string path = Path.Combine(Application.persistentDataPath, FileName);
		if (File.Exists(path))
		{
			Load(Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object>);
		}
	}

	public IEnumerator LoadFromWeb()
	{
		// The seconds since the Unix epoch go into the query string, so each request has a new URL
		// and caches cannot answer with an older copy.
		int timestamp = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
		using (UnityWebRequest remoteFile = UnityWebRequest.Get(PlatformConstants.REMOTE_GAME_BASE + "/Content/MachineModifiersConfig/V_1.0/" + FileName + "?t=" + timestamp))
		{
			yield return remoteFile.Send();
			Load(Util.LoadDeserializedConfigObjectFromWeb(remoteFile, FileName));
		}
	}

	private void Load(Dictionary<string, object> config)
	{
		if (config != null && config.ContainsKey("Modifiers"))
		{
			// The whole list is replaced. A null config, or one without "Modifiers", keeps the
			// list already loaded.
			modifiers = Modifier.ParseModifiers(config["Modifiers"] as List<object>, config);
		}
	}
}
