/// <summary>
/// Platforms as an enum; Amazon is its only member, valued 0.
/// </summary>
public enum Platform
{
	Amazon
}
