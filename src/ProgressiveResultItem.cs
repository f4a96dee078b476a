/*
 * Holds five effect objects for one pick result. Awake hides them all, and PlayAnim switches on
 * the one whose name matches the string. An unknown name does nothing, and nothing here hides an
 * effect again.
 */
using UnityEngine;

public class ProgressiveResultItem : MonoBehaviour
{
	public GameObject CoinExplosionAnim;
	public GameObject ProgressTapAnim;
	public GameObject MiniJackpotAnim;
	public GameObject MajorJackpotAnim;
	public GameObject GrandJackpotAnim;
	
	private void Awake()
	{	
		CoinExplosionAnim.SetActive( false );
		ProgressTapAnim.SetActive( false );
		MiniJackpotAnim.SetActive( false );
		MajorJackpotAnim.SetActive( false );
		GrandJackpotAnim.SetActive( false );
	}
	
	public void PlayAnim(string animName)
	{
		switch(animName)
		{
		case "CoinExplosionAnim":
			CoinExplosionAnim.SetActive( true ); 
			break;
		case "ProgressTapAnim":
			ProgressTapAnim.SetActive( true );
			break;
		case "MiniJackpotAnim":
			MiniJackpotAnim.SetActive( true );
			break;
		case "MajorJackpotAnim":
			MajorJackpotAnim.SetActive( true );
			break;
		case "GrandJackpotAnim":
			GrandJackpotAnim.SetActive( true );
			break;
		}
	}
}
