public class ShowMysteryReveal : MachineViewOperation
{
}
