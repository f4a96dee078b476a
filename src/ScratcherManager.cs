public class ScratcherManager
{
}
