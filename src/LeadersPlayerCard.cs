/*
 * A leaderboard row: TournamentPlayerCard's shared helper fills the name, rank and VIP sprite,
 * then the score gets thousands separators.
 */
using Engine;
using UnityEngine;

public class LeadersPlayerCard : MonoBehaviour
{
	public tk2dTextMesh NameText;
	public tk2dTextMesh RankText;
	public tk2dTextMesh ScoreText;
	public tk2dSprite VIPSprite;

	public void SetInfo(TournamentPlayer player, int rank, int vipTier, long score)
	{
		TournamentPlayerCard.ShowPlayer(NameText, RankText, VIPSprite, player, rank, vipTier);
		TournamentPlayerCard.SetText(ScoreText, string.Format("{0:N0}", score));
	}
}
