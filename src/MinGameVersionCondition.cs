/*
 * Passes when the running game version is at least the configured one.
 */
using System;

public class MinGameVersionCondition : Condition
{
	public const string ConfigKey = "MinGameVersion";

	public MinGameVersionCondition(string version)
	{
		Version = version;
	}

	public string Version { get; private set; }

	public override bool IsValid()
	{
		System.Version min;
		System.Version current;
		if (!System.Version.TryParse(Version, out min))
		{
			// A configured version that does not parse lets the condition pass, while an
			// unparseable game version fails it. Version parts compare as numbers, so 1.10 is
			// above 1.9.
			return true;
		}
		return System.Version.TryParse(PlatformConstants.GAME_VERSION, out current) && current >= min;
	}
}
