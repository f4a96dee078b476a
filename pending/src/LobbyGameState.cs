public class LobbyGameState : GameState
{
}
