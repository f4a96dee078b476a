/*
 * Lights a map pin after Level × timescale seconds, if the user has reached that level.
 */
using UnityEngine;
using System.Collections;
using Engine;

public class MapDot: MonoBehaviour
{
	public int Level;
	
	void Start()
	{
		StartCoroutine (AnimateDelay ());
	}
	
	IEnumerator AnimateDelay()
	{
		float timescale = 0.5f;
		
		if (UserManager.Instance.User.Level.LevelNum > 5)
		{
			// Above level 5, the user's own pin always lights at 5 s; for example, level 20 gives
			// a timescale of 0.25.
			timescale = 5f / (float)UserManager.Instance.User.Level.LevelNum;
		}
		
		yield return new WaitForSeconds(Level * timescale);
		
		if (UserManager.Instance.User.Level.LevelNum >= Level)
		{
			GetComponent<tk2dSprite> ().SetSprite ("lobby_pin_light");
		}
		
		yield return null;
	}
}
