/// <summary>
/// The kinds of carousel; Machine is its only value.
/// </summary>
public enum CarouselType
{
	Machine
}
