public class PreFSWheelMachine : SimpleMachineFeature
{
}
