/// <summary>
/// An ad configuration that adds nothing to AdConfig.
/// </summary>
public class LifestreetConfig : AdConfig
{
}
