public class DropRocketCardOperation : MachineViewOperation
{
}
