/*
 * Shows a text label naming where the challenge config was loaded from and its version, colored by
 * source. An "Override" source gets magenta and a fixed message instead. Start fills the label and
 * then hides it until ToggleVisible shows it.
 */
using UnityEngine;

public class ChallengeConfigTracker : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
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
		// Override gets its own message, which has no version number.
		if(ChallengeManager.CROSS_VERSION_CONFIG_LOADED_FROM == "Override")
		{
			GetComponent<GUIText>().material.color = Color.magenta;
			GetComponent<GUIText>().text = "Using Override Challenge Config from Config.txt";
		}
		else
		{
			// Unlisted sources keep the previous color but still get the generic text with source
			// and version.
			switch(ChallengeManager.CROSS_VERSION_CONFIG_LOADED_FROM)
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
			GetComponent<GUIText>().text = "Using Challenge Config " + ChallengeManager.CROSS_VERSION_CONFIG_LOADED_FROM + " version " + ChallengeManager.CROSS_VERSION_CONFIG_VERSION;
		}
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
