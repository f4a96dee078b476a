// Stand-in for FastLineRenderer: FastLineRendererLineSegmentType, whether a line is drawn as a full segment.
namespace DigitalRuby.FastLineRenderer
{
	public enum FastLineRendererLineSegmentType
	{
		Full,
		None
	}
}
