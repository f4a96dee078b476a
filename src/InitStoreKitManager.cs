public class InitStoreKitManager : IInitStep
{
}
