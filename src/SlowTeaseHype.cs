/// <summary>
/// A hype effect type of its own with nothing added.
/// </summary>
public class SlowTeaseHype : HypeEffect
{
}
