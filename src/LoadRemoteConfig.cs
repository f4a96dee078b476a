public class LoadRemoteConfig : IInitStep
{
}
