/// <summary>
/// A trigger that adds no members to Trigger.
/// </summary>
public class LobbyLoadedTrigger : Trigger
{
}
