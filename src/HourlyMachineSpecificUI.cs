public class HourlyMachineSpecificUI : BaseMachineSpecificUI
{
}
