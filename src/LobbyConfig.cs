public class LobbyConfig
{
}
