/// <summary>
/// AdConfig subtype for AppLovin that carries no settings of its own.
/// </summary>
public class ApplovinConfig : AdConfig
{
    public ApplovinConfig()
    {
    }
}
