using Engine;
using Talvirio;

/// <summary>
/// Passes when RocketNetwork reports the named game as played exactly when HasPlayed requires it.
/// The parser supplies lowercase names, or "network".
/// </summary>
public class PlaysGameCondition : Condition 
{
	public const string ConfigKey = "PlayedGame";
		
	public PlaysGameCondition(string gameName, bool hasPlayed)
	{
		GameName = gameName;
		HasPlayed = hasPlayed;
	}
	
	public string GameName {
		get;
		private set;
	}
	
	public bool HasPlayed {
		get;
		private set;
	}

	public override bool IsValid()
	{
		return RocketNetwork.HasPlayedGame (GameName) == HasPlayed;
	}
}
