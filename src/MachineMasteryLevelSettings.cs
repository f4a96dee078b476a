public class MachineMasteryLevelSettings
{
}
