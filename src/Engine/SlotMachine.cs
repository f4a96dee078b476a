using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
	// A reel machine: each spin takes the bet, stops the reels, pays the payline and scatter wins and grants the XP.
	public class SlotMachine : ISlotMachine
	{
		protected readonly MachineResultCollection m_results;
		protected readonly Random m_random;

		public SlotMachine(SlotConfig config, MachineResultCollection results, Random random)
		{
			Config = config;
			m_results = results;
			m_random = random;
		}

		public SlotConfig Config { get; private set; }

		// The features that play along with this machine's spins (locked reels, racing, chains...).
		public List<object> Features { get; } = new List<object>();

		public string GetBetResourceName()
		{
			return Config.BetResource ?? "Credits";
		}

		public string GetMachineIdentifier()
		{
			return Config.MachineCategory;
		}

		public bool ShouldAutoSpinInTransition()
		{
			return Config.AutoSpin;
		}

		public T GetFeature<T>() where T : class
		{
			return Features.OfType<T>().FirstOrDefault();
		}

		public double GetSpinCost(double betAmount)
		{
			return GetBetResourceName() == "Credits" ? betAmount : 1;
		}

		public bool CanSpin(double betAmount, User user)
		{
			return betAmount > 0 && user.GetResource(GetBetResourceName()).Count >= GetSpinCost(betAmount);
		}

		public virtual Spin Spin(double betAmount, User user, SpinOptions options)
		{
			options = options ?? new SpinOptions();
			if (options.PRNG == null)
			{
				options.PRNG = m_random;
			}
			Spin spin = new Spin { BetAmount = betAmount, SpinOptions = options };
			SpinResult result = spin.Result;
			result.SpinCost = new Resource { Name = GetBetResourceName(), Count = GetSpinCost(betAmount) };
			user.UpdateResource(new Resource { Name = result.SpinCost.Name, Count = -result.SpinCost.Count });
			Stop(result, betAmount, user, options);
			foreach (Winning winning in result.Winnings)
			{
				user.UpdateResource(new Resource { Name = winning.Reward.Name, Count = winning.Reward.Count });
			}
			if (result.SpinCost.Name == "Credits")
			{
				user.Exp += user.GetExpRewardForSpin(betAmount, 1);
			}
			return spin;
		}

		// Draws the stops and lays out and evaluates the window.
		protected virtual void Stop(SpinResult result, double betAmount, User user, SpinOptions options)
		{
			SetStops(result, DrawStops(Config.Layout, options), betAmount, user, options);
		}

		protected void SetStops(SpinResult result, List<int> stops, double betAmount, User user, SpinOptions options)
		{
			result.FinalPositions = stops;
			result.MachineSymbols = GetWindow(stops);
			result.Winnings = Evaluate(result.MachineSymbols, betAmount, user, options);
			result.AnticipationResults = Anticipate(result.MachineSymbols);
		}

		// Each reel stops at a strip index drawn with the weights of the symbols on the strip.
		public List<int> DrawStops(List<WeightedReelLayout> layout, SpinOptions options)
		{
			if (m_results != null && m_results.Results.Count > 0)
			{
				return new List<int>(m_results.Results[options.Next(m_results.Results.Count)]);
			}
			List<int> stops = new List<int>();
			foreach (WeightedReelLayout reel in layout)
			{
				double pick = options.NextDouble() * reel.Sum(s => s.Weight);
				int stop = 0;
				while (stop < reel.Count - 1 && (pick -= reel[stop].Weight) >= 0)
				{
					stop++;
				}
				stops.Add(stop);
			}
			return stops;
		}

		public MachineSymbols GetWindow(List<int> stops)
		{
			MachineSymbols window = new MachineSymbols();
			for (int reel = 0; reel < Config.ReelCount; reel++)
			{
				WeightedReelLayout strip = Config.Layout[reel];
				window.Add(Enumerable.Range(0, Config.VisibleSymbolsPerReel).Select(row => strip[(stops[reel] + row) % strip.Count].Symbol).ToList());
			}
			return window;
		}

		// Every payline pays its best line payout (left to right, wilds standing in); every scatter symbol pays its best count anywhere.
		public List<Winning> Evaluate(MachineSymbols window, double betAmount, User user, SpinOptions options)
		{
			List<Winning> winnings = new List<Winning>();
			List<Payout> linePayouts = Config.Payouts.Where(p => p.Type != "Scatter").ToList();
			foreach (Payline payline in Config.Paylines)
			{
				List<SymbolWithPosition> symbols = Enumerable.Range(0, Config.ReelCount).Select(reel => new SymbolWithPosition { Symbol = window[reel][payline.RowOnReel(reel)], x = reel, y = payline.RowOnReel(reel) }).ToList();
				Payout best = linePayouts.Where(p => LineMatches(p, symbols) >= p.Count).OrderByDescending(p => p.Amount).FirstOrDefault();
				if (best != null)
				{
					winnings.Add(Win(new WinningLine { Payline = payline, Symbols = symbols }, best, betAmount, user, options));
				}
			}
			foreach (IGrouping<Symbol, Payout> scatter in Config.Payouts.Where(p => p.Type == "Scatter").GroupBy(p => p.Symbol))
			{
				List<SymbolWithPosition> found = new List<SymbolWithPosition>();
				for (int reel = 0; reel < window.Count; reel++)
				{
					for (int row = 0; row < window[reel].Count; row++)
					{
						if (window[reel][row] == scatter.Key)
						{
							found.Add(new SymbolWithPosition { Symbol = scatter.Key, x = reel, y = row });
						}
					}
				}
				int count = scatter.Where(p => p.Count <= found.Count).Select(p => p.Count).DefaultIfEmpty(0).Max();
				foreach (Payout payout in scatter.Where(p => count > 0 && p.Count == count))
				{
					winnings.Add(Win(new WinningScatter { Symbols = found, Matches = found.Select(s => new Point2 { x = s.x, y = s.y }).ToList() }, payout, betAmount, user, options));
				}
			}
			return winnings;
		}

		protected static int LineMatches(Payout payout, List<SymbolWithPosition> symbols)
		{
			if (payout is UnorderedLinePayout)
			{
				return symbols.Count(s => s.Symbol.CanStandIn(payout.Symbol));
			}
			int run = 0;
			while (run < symbols.Count && symbols[run].Symbol.CanStandIn(payout.Symbol))
			{
				run++;
			}
			return run;
		}

		protected Winning Win(Winning winning, Payout payout, double betAmount, User user, SpinOptions options)
		{
			winning.Payout = payout;
			winning.Reward = payout.GetScaledPayout(betAmount, user, winning.Multiplier, options);
			return winning;
		}

		// Reels spin longer once the reels before them show all but one of the symbols a trigger needs.
		public AnticipationResults Anticipate(MachineSymbols window)
		{
			AnticipationResults anticipation = new AnticipationResults();
			foreach (string name in Config.AnticipationVariant.Current ?? new List<string>())
			{
				Payout trigger = Config.Payouts.Where(p => p.Type == "Scatter" && p.Symbol.Name == name).OrderBy(p => p.Count).FirstOrDefault();
				int required = trigger != null ? trigger.Count : 3;
				anticipation.RequiredSymbolCountForVFX = required;
				int seen = 0;
				for (int reel = 0; reel < window.Count; reel++)
				{
					if (seen >= required - 1 && !anticipation.Reels.Contains(reel))
					{
						anticipation.Reels.Add(reel);
					}
					for (int row = 0; row < window[reel].Count; row++)
					{
						if (window[reel][row].Name == name)
						{
							seen++;
							anticipation.Symbols.Add(new Point2 { x = reel, y = row });
						}
					}
				}
			}
			return anticipation;
		}
	}
}
