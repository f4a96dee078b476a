/// <summary>
/// A trigger with no fields of its own, so it accepts any parameters.
/// </summary>
public class VIPFirstTimeTrigger : Trigger
{
}
