/*
 * Shows a text label naming where the bundle config was loaded from and its version, colored by
 * source: green for Web, white for Disk, yellow for App. Start fills the label and then hides it
 * until ToggleVisible shows it.
 */
using UnityEngine;

public class BundleTracker : MonoBehaviour
{
	
	// Use this for initialization
	void Start ()
	{
		// Without a GUIText, the component disables itself and skips filling the label.
		if( !GetComponent<GUIText>() )
		{
			enabled = false;
			return;
		}
		
		updateText();	
		GetComponent<GUIText>().enabled = false;
	}
	
	public void updateText()
	{
		// Any other source leaves the current color unchanged.
		switch(PreLobbyLogic.CONFIG_LOADED_FROM)
		{
		case "Web":
			GetComponent<GUIText>().material.color = Color.green;
			break;
		case "Disk":
			GetComponent<GUIText>().material.color = Color.white;
			break;
		case "App":
			GetComponent<GUIText>().material.color = Color.yellow;
			break;
		}
		
		GetComponent<GUIText>().text = "Using Bundle " + PreLobbyLogic.CONFIG_LOADED_FROM + " version " + UserManager.Instance.User.LastBundleConfig.ConfigVersion;
	}
	
	public void setText(string inStr)
	{
		GetComponent<GUIText>().text = inStr;
	}
	
	//toggle visibility of tracker
	public void ToggleVisible(bool visible)
	{
		GetComponent<GUIText>().enabled = visible;
	}
}
