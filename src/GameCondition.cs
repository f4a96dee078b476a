using Engine;
using Talvirio;
using Talvirio.Api;
/// <summary>
/// Passes when GameName equals the app prefix, or equals the network code that GameToNetworkCodes
/// maps that prefix to, when such a mapping exists.
/// </summary>
public class GameCondition : Condition
{
	public const string ConfigKey = "Game";

	public GameCondition(string gameName)
	{
		GameName = gameName;
	}
	
	public string GameName
	{
		get;
		private set;
	}

	public override bool IsValid()
	{
		return GameName == PlatformConstants.APP_PREFIX || (TalvirioConfig.GameToNetworkCodes.ContainsKey(PlatformConstants.APP_PREFIX) && GameName == TalvirioConfig.GameToNetworkCodes[PlatformConstants.APP_PREFIX]);
	}
}
