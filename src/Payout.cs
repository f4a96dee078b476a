public class Payout
{
}
