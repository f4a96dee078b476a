public class FadeOutCurrentMachineMusicOperation : MachineViewOperation
{
}
