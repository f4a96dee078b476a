public class LobbyLoadedTrigger : Trigger
{
}
