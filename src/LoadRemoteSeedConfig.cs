public class LoadRemoteSeedConfig : IInitStep
{
}
