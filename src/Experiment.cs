public class Experiment
{
}
