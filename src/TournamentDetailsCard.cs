/*
 * Shows a player's name, ordinal rank and points, reusing the player card's helpers without a VIP
 * sprite.
 */
using Engine;
using UnityEngine;

public class TournamentDetailsCard : MonoBehaviour
{
	public tk2dTextMesh NameText;
	public tk2dTextMesh RankText;
	public tk2dTextMesh PointsText;

	public void SetInfo(TournamentPlayer player, int rank, int points)
	{
		// A vipTier of -1 skips the VIP sprite; rank is zero-based.
		TournamentPlayerCard.ShowPlayer(NameText, RankText, null, player, rank, -1);
		TournamentPlayerCard.SetText(PointsText, string.Format("{0:N0}", points));
	}
}
