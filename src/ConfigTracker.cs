/*
 * Shows on a GUIText where the remote config was loaded from and which version it was, tinted by
 * source. The text is filled once at Start and then hidden.
 */
using UnityEngine;

public class ConfigTracker : MonoBehaviour
{
	void Start()
	{
		if (!GetComponent<GUIText>())
		{
			enabled = false;
			return;
		}
		updateText();
		GetComponent<GUIText>().enabled = false;
	}

	public void updateText()
	{
		GUIText text = GetComponent<GUIText>();
		if (text == null)
		{
			return;
		}
		// A source other than these three leaves the material colour as it was.
		switch (RemoteConfig.CONFIG_LOADED_FROM)
		{
			case "Web":
				text.material.color = Color.green;
				break;
			case "Disk":
				text.material.color = Color.white;
				break;
			case "App":
				text.material.color = Color.yellow;
				break;
		}
		text.text = "Using Config " + RemoteConfig.CONFIG_LOADED_FROM + " version " + RemoteConfig.LastLoadedVersion;
	}
}
