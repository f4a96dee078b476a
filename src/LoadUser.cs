public class LoadUser : IInitStep
{
}
