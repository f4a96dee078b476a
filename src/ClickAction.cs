/// <summary>
/// Actions a click can map to, from Close through Marquee.
/// </summary>
public enum ClickAction
{
	Close,
	Map,
	Purchase,
	Help,
	Support,
	TermOfService,
	Marquee
}
