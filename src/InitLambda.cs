public class InitLambda : IInitStep
{
}
