/*
 * A Mission read from config data that holds a Symbol string and an OnlyOnWin flag.
 */
using System.Collections.Generic;

public class CollectSymbolsMission : Mission
{
	public CollectSymbolsMission(Dictionary<string, object> data, Stage stage) : base(data, stage)
	{
		Symbol = data["Symbol"] as string;
		// OnlyOnWin stays false when the key is missing or its value is not a bool.
		OnlyOnWin = data.ContainsKey("OnlyOnWin") && ((data["OnlyOnWin"] as bool?) ?? false);
	}

	public string Symbol { get; private set; }
	public bool OnlyOnWin { get; private set; }
}
