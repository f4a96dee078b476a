public class RocketAmplitude
{
}
