/*
 * The constructor wires the view's events once and starts a round if the view is already on
 * screen. Later rounds start after each transition that lands on this view. m_playing ties the two
 * ends together: StartRound does nothing while a round runs, and Complete acts only during one.
 * Both methods cast Machine and View directly, so each view expects the machine type that goes
 * with it.
 */
using System;
using System.Collections.Generic;
using Engine;

// Plays a bonus screen: each time the screen shows, draws a round from the machine with the game's random source, shows it through
// the view, takes the player's choices, pays through the machine, and goes back to the main slot when the view completes.
public class BonusStateMachine : ScreenStateMachine
{
	/// <summary>
	/// Seeded once from Unity's random, so every round draws from the same System.Random sequence.
	/// </summary>
	private readonly Random m_random = new Random(UnityEngine.Random.Range(0, int.MaxValue));
	private bool m_playing;
	/// <summary>
	/// Kept from StartRound so that Complete can award the pyramid's picks. Only the pick-random
	/// and pyramid machines set it.
	/// </summary>
	private Queue<Resource> m_picks;

	public BonusStateMachine(object machine, User user, ScreenBehavior view, GameLogic ui)
		: base(machine, user, view, ui)
	{
		Wire();
		// This fires after any transition, but a round starts only when the screen reached is this
		// view.
		ui.TransitionComplete += (sender, e) =>
		{
			if (ui.CurrentScreen == view)
			{
				StartRound();
			}
		};
		if (ui.CurrentScreen == view)
		{
			StartRound();
		}
	}

	private void Complete()
	{
		if (!m_playing)
		{
			return;
		}
		if (Machine is PyramidProgressiveMachine && m_picks != null)
		{
			((PyramidProgressiveMachine)Machine).Award(m_picks, User);
		}
		// Cleared before the transition, so the next arrival on this view starts a fresh round.
		m_playing = false;
		UI.Transition(TransitionTarget.MainSlot, TransitionType.FadeBlack, null);
	}

	// The player's choices go to the machine; the end of the view's show ends the round.
	private void Wire()
	{
		// Only the first matching branch is wired, so a view that implements several interfaces
		// gets that one. IBonusView comes last as the general case.
		if (View is IHiLoBonusView)
		{
			IHiLoBonusView view = (IHiLoBonusView)View;
			HiLoBonusMachine hiLo = (HiLoBonusMachine)Machine;
			view.OnComplete += Complete;
			// After each card is shown, the game either ends with the machine's win or enables
			// only the guesses the machine still allows.
			view.OnDisplayCompleted += () =>
			{
				if (hiLo.IsOver)
				{
					view.GameOver(hiLo.Win);
				}
				else
				{
					view.SetButtonState(hiLo.CanChoose(HiLoChoice.Hi), hiLo.CanChoose(HiLoChoice.Lo), false, false);
				}
			};
			view.OnHiLoChoice += choice =>
			{
				// A guess the machine does not allow is ignored and leaves the buttons unchanged.
				if (!hiLo.CanChoose(choice))
				{
					return;
				}
				// Both guesses are disabled and the chosen one is highlighted while its card is
				// shown.
				view.SetButtonState(false, false, choice == HiLoChoice.Hi, choice == HiLoChoice.Lo);
				bool success = hiLo.Choose(choice);
				view.UpdateRewards(hiLo.Position);
				view.DisplayValue(hiLo.Card, false, success);
			};
		}
		else if (View is IDealOrNoDealBonusView)
		{
			IDealOrNoDealBonusView view = (IDealOrNoDealBonusView)View;
			DealNoDealBonusMachine deal = (DealNoDealBonusMachine)Machine;
			view.OnComplete += Complete;
			view.OnBegin += () => view.SetCurrentOffer(deal.NextOffer(), deal.Tries);
			view.OnPassDeal += () =>
			{
				// Passing draws a new offer only while tries remain.
				if (deal.Tries > 0)
				{
					view.SetCurrentOffer(deal.NextOffer(), deal.Tries);
				}
			};
			view.OnTakeDeal += () =>
			{
				// Taking needs an offer above zero; the amount taken is what the view completes
				// with.
				if (deal.Offer > 0)
				{
					view.CompleteBonus(deal.Take());
				}
			};
		}
		else if (View is IMoneyBagsBonusView)
		{
			IMoneyBagsBonusView view = (IMoneyBagsBonusView)View;
			MoneyBagsBonusMachine bags = (MoneyBagsBonusMachine)Machine;
			view.OnComplete += Complete;
			view.OnBegin += () => view.SetCurrentOffer(bags.NextOffer(), bags.Prize, bags.Tries);
			view.OnPassDeal += () =>
			{
				if (bags.Tries > 0)
				{
					view.SetCurrentOffer(bags.NextOffer(), bags.Prize, bags.Tries);
				}
			};
			view.OnTakeDeal += () =>
			{
				if (bags.Offer > 0)
				{
					view.CompleteBonus(bags.Take());
				}
			};
		}
		else if (View is IPachinkoBonusView)
		{
			IPachinkoBonusView view = (IPachinkoBonusView)View;
			view.OnComplete += Complete;
			// Pachinko rewards are credited to the user as each one arrives, not at completion.
			view.OnReward += reward => User.UpdateResource(reward.Reward);
		}
		else if (View is IPickRandomBonusView)
		{
			((IPickRandomBonusView)View).OnComplete += Complete;
		}
		else if (View is IProgressiveBonusView)
		{
			((IProgressiveBonusView)View).OnComplete += Complete;
		}
		else if (View is FindPairBonusView)
		{
			((FindPairBonusView)View).OnComplete += Complete;
		}
		else if (View is IBonusView)
		{
			((IBonusView)View).OnComplete += Complete;
		}
	}

	// Draws the round and hands it to the view.
	public void StartRound()
	{
		if (m_playing)
		{
			return;
		}
		// Set before drawing, so a second call during the draw, or from the TransitionComplete
		// handler, starts nothing.
		m_playing = true;
		// The round spends the bonus that the reels won.
		if (User.GetResource("Bonus").Count > 0)
		{
			// The resource is taken only when one is held, so a round started without one never
			// drives it below zero.
			User.UpdateResource(new Resource { Name = "Bonus", Count = -1 });
		}
		Queue<Resource> hidden;
		if (Machine is PickRandomBonusMachine)
		{
			// The machine returns the picks the player will find and, through hidden, the rest of
			// the board for the view.
			m_picks = ((PickRandomBonusMachine)Machine).GetResult(User, m_random, out hidden);
			((IPickRandomBonusView)View).InitWinnings(m_picks, hidden);
		}
		else if (Machine is PyramidProgressiveMachine)
		{
			m_picks = ((PyramidProgressiveMachine)Machine).GetResult(User, m_random, out hidden);
			// A new round starts from a whole pyramid.
			((IProgressiveBonusView)View).Reset();
			((IProgressiveBonusView)View).InitWinnings(new Queue<Resource>(m_picks), hidden);
		}
		else if (Machine is FindPairBonusMachine)
		{
			Queue<GraphicAndResource> tiles;
			Queue<GraphicAndResource> pairs = ((FindPairBonusMachine)Machine).GetResult(User, m_random, out tiles);
			// A new round starts with every tile face down.
			((FindPairBonusView)View).Reset();
			((FindPairBonusView)View).InitWinnings(pairs, tiles);
		}
		else if (Machine is HiLoBonusMachine)
		{
			HiLoBonusMachine hiLo = (HiLoBonusMachine)Machine;
			// Starting the machine draws the first card, which is shown before any guess.
			int card = hiLo.Start(User, m_random);
			IHiLoBonusView view = (IHiLoBonusView)View;
			view.Init(hiLo.WinTable);
			// No guess until the first card is shown.
			view.SetButtonState(false, false, false, false);
			view.DisplayValue(card, true, false);
		}
		else if (Machine is DealNoDealBonusMachine)
		{
			DealNoDealBonusMachine deal = (DealNoDealBonusMachine)Machine;
			deal.Start(User, m_random);
			((IDealOrNoDealBonusView)View).SetOfferInfo(deal.Low, deal.High, deal.Tries);
		}
		else if (Machine is MoneyBagsBonusMachine)
		{
			MoneyBagsBonusMachine bags = (MoneyBagsBonusMachine)Machine;
			// The machine draws its round here; the view gets the bet as a whole number and the
			// number of tries.
			bags.Start(User, m_random);
			((MoneyBagsBonusView)View).Bet = (int)User.BetAmount;
			((IMoneyBagsBonusView)View).SetOfferInfo(bags.Tries);
		}
		else if (Machine is PachinkoBonusMachine)
		{
			((IPachinkoBonusView)View).Init(User.BetAmount, ((PachinkoBonusMachine)Machine).Config.BallCount);
		}
		else if (Machine is MegaWheelBonusMachine)
		{
			MegaWheelBonusMachine wheel = (MegaWheelBonusMachine)Machine;
			int index;
			string name;
			// The result is fixed before the view shows it: the view gets the slice index where
			// the wheel lands and the reward.
			Resource reward = wheel.GetResult(User.BetAmount, out index, out name, User, true, m_random);
			// Each slice's credits are its bet multiplier times the bet: a multiplier of 5 at a
			// bet of 200 shows 1000.
			List<double> slices = wheel.Config.Payouts.ConvertAll(p => p.BetMultiplier * User.BetAmount);
			((MegaWheelBonusView)View).Init(index, reward, slices, User.BetAmount);
		}
		else if (Machine is TripleWheelBonusMachine)
		{
			Resource reward;
			// The machine picks the result and, through reward, what it pays, before the view
			// shows it.
			TripleWheelResult result = ((TripleWheelBonusMachine)Machine).GetResult(User, m_random, out reward);
			((TripleWheelBonusView)View).Init(result, reward, User.BetAmount);
		}
	}
}
