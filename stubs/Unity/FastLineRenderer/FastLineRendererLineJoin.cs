// Stand-in for FastLineRenderer: FastLineRendererLineJoin, how a line joins the one before it.
namespace DigitalRuby.FastLineRenderer
{
	public enum FastLineRendererLineJoin
	{
		None,
		AdjustPosition,
		Round
	}
}
