/*
 * Turns a machine experience value into the level bar's fill, the level number and the daily
 * reward text, using GameConfig's machine levels. Setting Exp recomputes all three. StartAnimation
 * tweens Exp by its property name, so the setter runs on every tween update. The reward text reads
 * Rarity only when Exp is set, so Rarity has to be set first.
 */
using Engine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

// The machine's own level bar: the machine level its experience reached, how far to the next one, and
// the daily bonus that level pays for the machine's rarity (1 based).
public class MachineLevelUI : MonoBehaviour
{
	public tk2dTextMesh LevelDisplay;
	public tk2dTextMesh RewardDisplay;
	public tk2dClippedSprite LevelBar;

	private double m_exp;
	private Tweener m_grow;

	public int Rarity { get; set; }

	public double Exp
	{
		get { return m_exp; }
		set
		{
			m_exp = value;
			Level current = null;
			Level next = null;
			// The levels need not be sorted: current is the highest-numbered level the experience
			// reaches, and next is the lowest-numbered level it does not reach.
			foreach (Level level in GameConfig.Instance.MachineLevels)
			{
				if (level.RequiredExp <= value)
				{
					if (current == null || level.LevelNum > current.LevelNum)
					{
						current = level;
					}
				}
				else if (next == null || level.LevelNum < next.LevelNum)
				{
					next = level;
				}
			}
			// With no level reached the bar is empty, and with no higher level it is full.
			// Otherwise it shows the fraction between the two levels: levels at 100 and 300 with
			// 200 experience give 0.5.
			float percent = current == null ? 0f : next == null ? 1f : (float)((value - current.RequiredExp) / (next.RequiredExp - current.RequiredExp));
			if (LevelBar != null)
			{
				LevelBar.ClipRect = new Rect(0, 0, percent, 1);
			}
			if (LevelDisplay != null)
			{
				LevelDisplay.text = current == null ? "0" : current.LevelNum.ToString();
				LevelDisplay.Commit();
			}
			double[] rewards = current != null ? current.DailyBonusCreditReward : null;
			// Rarity is 1 based, so rarity 2 reads rewards[1]. When Rarity is out of range or no
			// level is reached, the reward text keeps what it showed before.
			if (RewardDisplay != null && rewards != null && Rarity >= 1 && Rarity <= rewards.Length)
			{
				RewardDisplay.text = Util.CreditFormat(rewards[Rarity - 1]);
				RewardDisplay.Commit();
			}
		}
	}

	public void StartAnimation(double newExp, float time)
	{
		if (m_grow != null)
		{
			m_grow.Kill();
		}
		// The running tween is killed first so that two tweens never write Exp. "Exp" is found by
		// name, so renaming the property stops the animation.
		m_grow = HOTween.To(this, time, new TweenParms().Prop("Exp", new PlugDouble(newExp)).Ease(EaseType.EaseOutQuad).OnComplete(() => m_grow = null));
	}
}
