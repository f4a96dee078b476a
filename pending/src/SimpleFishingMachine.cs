public class SimpleFishingMachine : SimpleMachineFeature
{
}
