public class PlayerLevelCondition : Condition
{
}
