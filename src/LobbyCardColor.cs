public class LobbyCardColor
{
}
