/// <summary>
/// A HypeEffect with no members of its own.
/// </summary>
public class SuperSpinHype : HypeEffect
{
}
