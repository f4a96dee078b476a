/// <summary>
/// Empty argument type of Trigger.IsValid, whose base version ignores it.
/// </summary>
public class TriggerParams
{
}
