public interface IInitStep
{
}
