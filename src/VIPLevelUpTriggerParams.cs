public class VIPLevelUpTriggerParams : TriggerParams
{
}
