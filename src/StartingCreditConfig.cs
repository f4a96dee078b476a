public class StartingCreditConfig
{
}
