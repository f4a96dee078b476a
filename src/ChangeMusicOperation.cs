public class ChangeMusicOperation : MachineOperation
{
}
