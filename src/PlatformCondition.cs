/*
 * Passes when Platform is null or empty, or when it equals the text of Util.GetPromoPlatform() in
 * any letter case.
 */
using System;

public class PlatformCondition : Condition
{
	public const string ConfigKey = "Platform";

	public PlatformCondition(string platform)
	{
		Platform = platform;
	}

	public string Platform { get; private set; }

	public override bool IsValid()
	{
		return string.IsNullOrEmpty(Platform) || string.Equals(Platform, Util.GetPromoPlatform().ToString(), StringComparison.OrdinalIgnoreCase);
	}
}
