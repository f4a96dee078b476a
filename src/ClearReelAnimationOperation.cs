public class ClearReelAnimationOperation : MachineViewOperation
{
}
