public class ShowReelStartFlushOperation : MachineViewOperation
{
}
