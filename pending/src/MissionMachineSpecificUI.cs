public class MissionMachineSpecificUI : BaseMachineSpecificUI
{
}
