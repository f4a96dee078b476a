public class InitPipeline
{
}
