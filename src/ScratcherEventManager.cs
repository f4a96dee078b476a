public class ScratcherEventManager
{
}
