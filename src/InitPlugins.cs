public class InitPlugins : IInitStep
{
}
