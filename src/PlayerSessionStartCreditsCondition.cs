public class PlayerSessionStartCreditsCondition : Condition
{
}
