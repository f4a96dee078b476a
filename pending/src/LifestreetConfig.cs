public class LifestreetConfig : AdConfig
{
}
