using System;
using System.Collections.Generic;
using System.Linq;
using Engine;

// A condition a spin must meet for a challenge to count it, read from { "Type", "Symbol", "MinCount" }:
// "Symbol": at least MinCount of the symbol in the visible window; "WinningSymbol": as many on the winning lines.
public class SpinResultCondition
{
	public string Type { get; private set; }
	public string Symbol { get; private set; }
	public int MinCount { get; private set; }

	public static List<SpinResultCondition> ParseSpinResultConditions(List<object> config)
	{
		return config.OfType<Dictionary<string, object>>().Select(data => new SpinResultCondition
		{
			Type = data["Type"] as string,
			Symbol = data.ContainsKey("Symbol") ? data["Symbol"] as string : null,
			MinCount = data.ContainsKey("MinCount") ? Convert.ToInt32(data["MinCount"]) : 1
		}).ToList();
	}

	public static bool AreConditionsValid(List<SpinResultCondition> conditions, SpinResult result, SlotConfig config)
	{
		return conditions == null || conditions.All(c => c.IsValid(result));
	}

	private bool IsValid(SpinResult result)
	{
		switch (Type)
		{
			case "Symbol":
				return result.MachineSymbols.Sum(reel => reel.Count(s => s != null && s.Name == Symbol)) >= MinCount;
			case "WinningSymbol":
				return result.Winnings.OfType<WinningLine>().SelectMany(w => w.GetWinningPaylineSymbols(true)).Where(s => s.Symbol.Name == Symbol).Select(s => s.x + "," + s.y).Distinct().Count() >= MinCount;
			default:
				throw new NotSupportedException("Spin result condition of type: " + Type + " is not supported.");
		}
	}
}
