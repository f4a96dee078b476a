public class SpecialDealTrigger : Trigger
{
}
