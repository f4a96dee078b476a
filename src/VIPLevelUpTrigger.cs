public class VIPLevelUpTrigger : Trigger
{
}
