public class MachineMastery
{
}
