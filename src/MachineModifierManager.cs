public class MachineModifierManager
{
}
