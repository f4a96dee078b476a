public class FeatureActionResult
{
}
