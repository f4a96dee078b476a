public class InitLoadingGameState : GameState
{
}
