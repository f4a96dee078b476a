/*
 * Shows a player's name, ordinal rank and won icon, using the player card's shared helper without
 * a VIP sprite.
 */
using Engine;
using UnityEngine;

public class TournamentPlayerPick : MonoBehaviour
{
	public tk2dTextMesh NameText;
	public tk2dTextMesh RankText;
	public GameObject WonIcon;

	public void UpdateInfo(TournamentPlayer player, int rank, bool hasWon)
	{
		TournamentPlayerCard.ShowPlayer(NameText, RankText, null, player, rank, -1);
		if (WonIcon != null)
		{
			WonIcon.SetActive(hasWon);
		}
	}
}
