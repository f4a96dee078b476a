public class ShowReelAnimationOperation : MachineViewOperation
{
}
