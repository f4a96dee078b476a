using System;
using System.Collections.Generic;
using System.Linq;
using Engine;

// What the spin won, once its bonus games are over: the credits, then the spin's animations, each shown by the view for its
// duration (or until it completes), those that loop again after the others until each has run once, as
// PlayPreBonusCheckAnimationGameState plays its own: all the winning lines with the win (a big win celebrated), each line
// and scatter, the XP that the bet granted, the summary after the last free spin, the level reached. Then the machine is idle
// (after the last free spin, back on the machine's reels).
public class AwardWinningsGameState : SlotsGameState
{
	private List<SlotAnimation> m_animations;

	public AwardWinningsGameState()
	{
	}

	private AwardWinningsGameState(List<SlotAnimation> animations)
	{
		m_animations = animations;
	}

	public override void EnterState()
	{
		base.EnterState();
		if (m_animations == null)
		{
			m_animations = BuildAnimations();
			if (GameLogic != null && GameLogic.UI != null && GameLogic.UI.CurrentSlotMachineUI != null)
			{
				GameLogic.UI.CurrentSlotMachineUI.UpdateCredits(User.Credits, false, false);
			}
		}
		if (!m_animations.Exists(a => !a.RanOnce))
		{
			// The last free spin played: back to the machine's reels.
			if (SlotsStateMachine is AutoSpinSlotsStateMachine && !SlotMachine.CanSpin(User.BetAmount, User))
			{
				GameLogic.Transition(TransitionTarget.MainSlot, TransitionType.FadeBlack, null);
			}
			StateMachine.TransitionTo(new IdleGameState());
			return;
		}
		SlotAnimation current = m_animations[0];
		current.RanOnce = true;
		if (current.Duration >= 0)
		{
			View.AddTimerEntry(current.Duration, Next);
		}
		else
		{
			View.OnAnimationComplete += View_OnAnimationComplete;
		}
		View.DisplayAnimation(current);
	}

	public override void ExitState()
	{
		View.OnAnimationComplete -= View_OnAnimationComplete;
		base.ExitState();
	}

	private void View_OnAnimationComplete(object sender, EventArgs e)
	{
		Next();
	}

	private void Next()
	{
		if (!Active)
		{
			return;
		}
		SlotAnimation played = m_animations[0];
		m_animations.RemoveAt(0);
		if (played.CanLoop)
		{
			m_animations.Add(played);
		}
		StateMachine.TransitionTo(new AwardWinningsGameState(m_animations));
	}

	private List<SlotAnimation> BuildAnimations()
	{
		List<SlotAnimation> animations = new List<SlotAnimation>();
		List<WinningLine> lines = LastSpin.Result.Winnings.OfType<WinningLine>().ToList();
		List<WinningScatter> scatters = LastSpin.Result.Winnings.OfType<WinningScatter>().ToList();
		double won = LastSpin.GetCreditsAwarded();
		if (won > 0 || lines.Count > 0 || scatters.Count > 0)
		{
			// A win of so many bets is a big, mega or epic win, celebrated the longer.
			double bets = won / LastSpin.BetAmount;
			SlotConfig config = SlotMachine.Config;
			BigWinType type = bets >= config.UltraWinThreshold ? BigWinType.EpicWin : bets >= config.MegaWinThreshold ? BigWinType.MegaWin : bets >= config.BigWinThreshold ? BigWinType.BigWin : BigWinType.Not;
			// The free spins' win counter adds up their wins.
			animations.Add(new AllWinningLinesAnimations
			{
				Lines = lines,
				Scatters = scatters,
				Reward = won,
				Deltas = SlotsStateMachine is AutoSpinSlotsStateMachine,
				BigWin = type,
				Duration = type == BigWinType.Not ? 2f : 4f + 2f * (int)type
			});
			animations.AddRange(lines.Select(l => new WinningLineAnimation { Line = l }));
			animations.AddRange(scatters.Select(s => new WinningScatterAnimation { Scatter = s }));
		}
		// The XP of a paid spin (SlotMachine.Spin grants it) flies from the middle of the reels to the level bar.
		if (LastSpin.Result.SpinCost.Name == "Credits" && LastSpin.Result.SpinCost.Count < 0)
		{
			Point2 middle = new Point2 { x = SlotMachine.Config.ReelCount / 2, y = SlotMachine.Config.VisibleSymbolsPerReel / 2 };
			animations.Add(new ExpGrantAnimation
			{
				Count = User.GetExpRewardForSpin(LastSpin.BetAmount, 1),
				FromBetAmount = LastSpin.BetAmount,
				TriggerExpBar = true,
				Item = (LastSpin.Result.MachineSymbols[middle.x][middle.y], middle)
			});
		}
		// The free spins add up their wins; after the last one, the summary shows them.
		if (SlotsStateMachine is AutoSpinSlotsStateMachine)
		{
			SlotsStateMachine.Winnings += won;
			if (!SlotMachine.CanSpin(User.BetAmount, User))
			{
				animations.Add(new ShowFreeSpinSummaryDialogAnimation { TotalWinnings = SlotsStateMachine.Winnings });
				SlotsStateMachine.Winnings = 0;
			}
		}
		// A new level grants its credits, and its dialog shows them.
		if (User.CheckLevelUp(false))
		{
			animations.Add(new ShowLevelUpDialogAnimation { Level = User.Level });
		}
		return animations;
	}
}
