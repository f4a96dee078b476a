/// <summary>
/// An empty subclass of HypeEffect that adds no state or behaviour.
/// </summary>
public class RespinSingleHype : HypeEffect
{
}
