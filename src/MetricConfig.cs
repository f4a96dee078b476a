/// <summary>
/// Empty base type for analytics settings; AdjustConfig derives from it.
/// </summary>
public class MetricConfig
{
    public MetricConfig()
    {
    }
}
