public class SingularConfig : MetricConfig
{
}
