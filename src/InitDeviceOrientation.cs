public class InitDeviceOrientation : IInitStep
{
}
