public class LoadGameConfig : IInitStep
{
}
