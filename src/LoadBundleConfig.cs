public class LoadBundleConfig : IInitStep
{
}
