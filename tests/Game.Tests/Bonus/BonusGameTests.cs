/*
 * Runs each bonus machine on a small inline JSON config with a seeded Random and checks what it
 * pays against the bet. Json turns every single quote into a double quote, so the configs can be
 * written inside C# strings. Player replaces GameConfig.Instance with a fresh config and returns a
 * user with zero credits, so user.Credits afterwards is exactly what the bonus paid. The seeded
 * loops check rules that must hold for every draw, not fixed outcomes. The Engine collection keeps
 * these tests from running in parallel with other tests that share static state such as
 * GameConfig.Instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Engine;
using Xunit;

namespace Game.Tests.Bonus
{
	[Collection("Engine")]
	public class BonusGameTests
	{
		/// <summary>
		/// Because every single quote is swapped, no value in these configs can hold an apostrophe.
		/// </summary>
		private static Stream Json(string json)
		{
			return new MemoryStream(Encoding.UTF8.GetBytes(json.Replace('\'', '"')));
		}

		private static User Player(double bet)
		{
			GameConfig.Instance = new GameConfig();
			return new User { Credits = 0, BetAmount = bet };
		}

		[Fact]
		public void PicksRevealUpToTheFirstEndBonusAndPayTheirCreditsTimesTheBet()
		{
			// Three Credits items worth 1, 2 and 3, and two EndBonus items.
			var machine = new PickRandomBonusMachine(new PickRandomConfig(Json("{'Items':[{'Name':'Credits','Count':1},{'Name':'Credits','Count':2},{'Name':'Credits','Count':3},{'Name':'EndBonus'},{'Name':'EndBonus'}]}")));
			for (int seed = 0; seed < 20; seed++)
			{
				User user = Player(10);
				Queue<Resource> picks = machine.GetResult(user, new Random(seed), out Queue<Resource> hidden);
				List<Resource> shown = picks.ToList();
				// Every item is either revealed or returned as hidden, so the two queues together
				// hold all five.
				Assert.Equal(5, shown.Count + hidden.Count);
				Assert.True(shown.Last().Name == "EndBonus" || shown.Count == 4);
				// No EndBonus appears before the last revealed pick, so the reveal stops at the
				// first one drawn.
				Assert.DoesNotContain(shown.Take(shown.Count - 1), r => r.Name == "EndBonus");
				// The credits equal the summed Count of the revealed Credits items. For example,
				// revealing 3 and then 1 before an EndBonus pays 4.
				Assert.Equal(shown.Where(r => r.Name == "Credits").Sum(r => r.Count), user.Credits);
			}
		}

		[Fact]
		public void FindPairEndsOnTheFirstTileWhosePairIsUpAndPaysIt()
		{
			var machine = new FindPairBonusMachine(new FindPairConfig(Json("{'Items':[{'Name':'Credits','Count':1,'Graphic':'a'},{'Name':'Credits','Count':2,'Graphic':'b'},{'Name':'Credits','Count':5,'Graphic':'c'}]}")));
			for (int seed = 0; seed < 20; seed++)
			{
				User user = Player(10);
				List<GraphicAndResource> picks = machine.GetResult(user, new Random(seed), out _).ToList();
				// Every graphic before the last pick is distinct, and the last pick repeats one of
				// them, so the first repeated graphic ends the game.
				List<string> before = picks.Take(picks.Count - 1).Select(p => p.Graphic).ToList();
				Assert.Equal(before.Count, before.Distinct().Count());
				Assert.Contains(picks.Last().Graphic, before);
				// Only the matched tile's Count is paid. Revealing a, c and then c again pays 5.
				Assert.Equal(picks.Last().Count, user.Credits);
			}
		}

		[Fact]
		public void HiLoRightGuessesClimbTheTableAndAWrongOneEndsPayingTheStepReached()
		{
			var machine = new HiLoBonusMachine(new HiLoConfig(Json("{'WinTable':[1,2,4,8,16,32,64,128]}")));
			User user = Player(10);
			int card = machine.Start(user, new Random(3));
			int steps = 0;
			while (!machine.IsOver)
			{
				// The strategy guesses Lo from 8 upwards and Hi below 8.
				HiLoChoice choice = card >= 8 ? HiLoChoice.Lo : HiLoChoice.Hi;
				bool right = machine.Choose(choice);
				// Choose is right only when the new card is strictly higher for Hi or strictly
				// lower for Lo, so a tie counts as wrong.
				Assert.Equal(choice == HiLoChoice.Hi ? machine.Card > card : machine.Card < card, right);
				steps += right ? 1 : 0;
				// Position counts the right guesses so far.
				Assert.Equal(steps, machine.Position);
				card = machine.Card;
			}
			// The pay is WinTable[steps] times the bet. Three right guesses followed by a wrong
			// one pay 8 × 10 = 80.
			Assert.Equal(new[] { 1, 2, 4, 8, 16, 32, 64, 128 }[steps] * 10.0, user.Credits);
		}

		[Fact]
		public void DealOffersStayWithinTheBoundsEachPassUsesATryAndTheTakenOfferIsPaidOnce()
		{
			var machine = new DealNoDealBonusMachine(new DealNoDealConfig(Json("{'NumPicks':3,'MinOffer':5,'MaxOffer':20}")));
			User user = Player(10);
			machine.Start(user, new Random(1));
			for (int i = 0; i < 4; i++)
			{
				double offer = machine.NextOffer();
				// Offers run from MinOffer to MaxOffer times the bet 10, which is 50 to 200.
				Assert.InRange(offer, 50, 200);
				// Tries is still 3 after the first offer and drops by one with each later offer,
				// reaching 0 at the fourth.
				Assert.Equal(3 - i, machine.Tries);
			}
			double taken = machine.Offer;
			// Take returns the current offer and credits the same amount to the user.
			Assert.Equal(taken, machine.Take());
			Assert.Equal(taken, user.Credits);
			// The offer is taken once: nothing is left on the table.
			Assert.Equal(0, machine.Take());
			Assert.Equal(taken, user.Credits);
		}

		[Fact]
		public void MoneyBagsOfferIsTwoOrThreeDifferentBagsTimesTheBet()
		{
			var config = new MoneyBagsConfig(Json("{'NumPicks':2,'BagValues':[1,10,100,1000]}"));
			var machine = new MoneyBagsBonusMachine(config);
			User user = Player(10);
			machine.Start(user, new Random(2));
			for (int i = 0; i < 30; i++)
			{
				machine.NextOffer();
				string digits = machine.Prize.ToString();
				// Bag values are powers of ten, so a sum of distinct bags is written with only 1s
				// and 0s, and its 1s count the bags. For example, 1 + 100 + 1000 = 1101 is three
				// bags.
				Assert.True(digits.Count(c => c == '1') is 2 or 3 && digits.All(c => c == '0' || c == '1'));
				// Offer is Prize times the bet 10.
				Assert.Equal(machine.Prize * 10, machine.Offer);
			}
		}

		[Fact]
		public void PachinkoBucketPaysItsCountTimesTheBallMultiplierAndCreditsTimesTheBet()
		{
			var machine = new PachinkoBonusMachine(new PachinkoConfig(Json("{'ExpireMultiplier':1,'Buckets':[{'Name':'BigWin','Count':5},{'Name':'Exp','Reward':'Exp','Count':3}]}")));
			// A Credits bucket pays Count 5 × ball multiplier 2 × bet 10 = 100.
			Assert.Equal(5 * 2 * 10, machine.LandInBucket(10, 2, "BigWin", Player(10)).Reward.Count);
			Resource exp = machine.LandInBucket(10, 2, "Exp", Player(10)).Reward;
			Assert.Equal("Exp", exp.Name);
			// The Exp bucket keeps its own resource and pays 3 × 2 = 6, without the bet.
			Assert.Equal(6, exp.Count);
		}

		[Fact]
		public void PyramidMoveUpLeadsToTheNextRowAndAJackpotPaysTheUsersProgressive()
		{
			// The first row holds only MoveUp. The second row holds 2 Credits and the
			// GrandJackpot.
			var machine = new PyramidProgressiveMachine(new PyramidProgressiveConfig(Json("{'Name':'P','Levels':[[{'Name':'MoveUp'}],[{'Name':'Credits','Count':2},{'Name':'GrandJackpot'}]]}")));
			User user = Player(10);
			GameConfig.Instance = null;
			// The user's jackpot is keyed by the machine's Name and the item name.
			user.Jackpots["P:GrandJackpot"] = 5000;
			List<Resource> picks = machine.GetResult(user, new Random(4), out _).ToList();
			Assert.Equal("MoveUp", picks[0].Name);
			Assert.Equal("GrandJackpot", picks.Last().Name);
			// Award pays the user's 5000 jackpot plus any Credits picked on the way.
			Assert.Equal(5000 + picks.Where(p => p.Name == "Credits").Sum(p => p.Count), machine.Award(picks, user));
		}

		/// <summary>
		/// The slice sizes are 1 and 3, so index 1 should come up about three spins in four.
		/// </summary>
		private const string Wheel = "[{'SliceSize':1,'BetMultiplier':2},{'SliceSize':3,'BetMultiplier':10}]";

		[Fact]
		public void MegaWheelStopsInProportionToSliceSizeAndPaysMultiplierTimesBetTimesWheelMultiplier()
		{
			var machine = new MegaWheelBonusMachine(MegaWheelConfig.FromFile(Json("{'Name':'W','Payouts':" + Wheel + "}")));
			User user = Player(10);
			// The wheel multiplier resource is set to 3.
			user.SetResource(MegaWheelConfig.WHEEL_MULTIPLIER_RESOURCE_NAME, 3);
			var random = new Random(5);
			int big = 0;
			for (int i = 0; i < 4000; i++)
			{
				Resource reward = machine.GetResult(10, out int index, out _, user, false, random);
				// The reward is the slice's BetMultiplier × bet 10 × wheel 3, which is 60 or 300.
				Assert.Equal(new[] { 2, 10 }[index] * 10 * 3, reward.Count);
				big += index;
			}
			// big counts the landings on index 1. About 3000 of 4000 are expected, and the test
			// allows ±200.
			Assert.InRange(big, 2800, 3200);
			// With these arguments GetResult only returns the reward; user.Credits stays 0.
			Assert.Equal(0, user.Credits);
		}

		[Fact]
		public void PickNTakesOneBetResourceAndGrantsOneOfItsPicks()
		{
			var machine = new PickNBonusMachine(new PickNConfig(Json("{'BetResource':'PickN','Picks':[{'Name':'MegaWheel','Count':1},{'Name':'FreeSpin','Count':5}]}")));
			User user = Player(10);
			user.SetResource("PickN", 1);
			Spin spin = machine.Spin(10, user, new SpinOptions { PRNG = new Random(7) });
			Resource won = Assert.Single(spin.Result.WinningResources);
			// The spin uses up the single PickN the user held.
			Assert.Equal(0, user.GetResource("PickN").Count);
			// The user held none of the won resource before, so its balance now equals the pick's
			// Count.
			Assert.Equal(won.Count, user.GetResource(won.Name).Count);
		}

		[Fact]
		public void MemoryWheelNeverSelectsASliceAlreadyWonInTheRound()
		{
			var machine = new SimpleMemoryWheelBonusMachine(new SimpleMemoryWheelConfig(Json("{'BetResource':'Fish','Payouts':[{'BetMultiplier':1},{'BetMultiplier':2},{'BetMultiplier':3},{'BetMultiplier':4}]}")));
			User user = Player(10);
			user.SetResource("Fish", 4);
			var options = new SpinOptions { PRNG = new Random(8) };
			List<int> won = Enumerable.Range(0, 4).Select(i => machine.Spin(10, user, options).Result.FinalPositions[0]).ToList();
			// Four spins land on four different slices, covering 0 to 3 once each.
			Assert.Equal(new[] { 0, 1, 2, 3 }, won.OrderBy(i => i));
			// The four wins pay (1 + 2 + 3 + 4) × bet 10 = 100.
			Assert.Equal(100, user.Credits);
		}
	}
}
