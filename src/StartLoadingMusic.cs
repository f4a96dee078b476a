public class StartLoadingMusic : IInitStep
{
}
