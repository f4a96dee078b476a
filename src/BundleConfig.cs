public class BundleConfig
{
}
