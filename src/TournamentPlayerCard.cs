/*
 * Shows one leaderboard row: name, ordinal rank, VIP tier sprite, score, reward, and the local and
 * won markers. SetInfo sets the score at once. UpdateInfo tweens DisplayedScore to the new value,
 * and each tween step rewrites the text through the property setter. Animating stays true until
 * that tween ends. The static helpers are shared by the other tournament views.
 */
using Engine;
using Holoville.HOTween;
using UnityEngine;

public class TournamentPlayerCard : MonoBehaviour
{
	public tk2dTextMesh NameText;
	public tk2dTextMesh RankText;
	public tk2dTextMesh ScoreText;
	public tk2dTextMesh RewardText;
	public tk2dSprite VIPSprite;
	public GameObject LocalHighlight;
	public GameObject WonIcon;
	/// <summary>
	/// True from UpdateInfo until its score tween completes.
	/// </summary>
	public bool Animating { get; private set; }
	public double DisplayedScore
	{
		get { return displayedScore; }
		set
		{
			displayedScore = value;
			SetText(ScoreText, string.Format("{0:N0}", value));
		}
	}
	private double displayedScore;

	public void SetInfo(TournamentPlayer player, int rank, int vipTier, long score, bool isLocal, bool hasWon)
	{
		Show(player, rank, vipTier, isLocal, hasWon);
		DisplayedScore = score;
	}

	public void UpdateInfo(TournamentPlayer player, int rank, int vipTier, long score, bool isLocal, bool hasWon, float delay)
	{
		Show(player, rank, vipTier, isLocal, hasWon);
		Animating = true;
		// HOTween finds the property by name, so renaming DisplayedScore breaks the tween. The
		// score is cast to double to match the property's type.
		HOTween.To(this, 0.5f, new TweenParms().Prop("DisplayedScore", (double)score).Delay(delay).OnComplete(() => Animating = false));
	}

	public void SetInfoResult(TournamentPlayer player, int rank, int vipTier, long score, bool isLocal, double reward)
	{
		// Result rows always show the won icon.
		SetInfo(player, rank, vipTier, score, isLocal, true);
		SetText(RewardText, string.Format("{0:N0}", reward));
	}

	public static void ShowPlayer(tk2dTextMesh nameText, tk2dTextMesh rankText, tk2dSprite vipSprite, TournamentPlayer player, int rank, int vipTier)
	{
		SetText(nameText, player != null ? player.Name : string.Empty);
		// Rank is zero-based: rank 0 shows as the ordinal of 1.
		SetText(rankText, Extensions.Ordinal(rank + 1));
		VIPConfig config = PlatformConstants.GetConfig<VIPConfig>();
		// The sprite is set only for an in-range tier; -1, a missing sprite field or a missing
		// config leaves it unchanged.
		if (vipSprite != null && config != null && vipTier >= 0 && vipTier < config.Tiers.Length)
		{
			vipSprite.SetSprite(config.Tiers[vipTier].Name);
		}
	}

	public static void SetText(tk2dTextMesh mesh, string text)
	{
		if (mesh != null)
		{
			mesh.text = text;
			// Commit makes the tk2d mesh show the new text.
			mesh.Commit();
		}
	}

	private void Show(TournamentPlayer player, int rank, int vipTier, bool isLocal, bool hasWon)
	{
		ShowPlayer(NameText, RankText, VIPSprite, player, rank, vipTier);
		if (LocalHighlight != null)
		{
			LocalHighlight.SetActive(isLocal);
		}
		if (WonIcon != null)
		{
			WonIcon.SetActive(hasWon);
		}
	}
}
