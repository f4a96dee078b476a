public class ChartboostConfig : AdConfig
{
}
