/// <summary>
/// A game state that adds no members to GameState.
/// </summary>
public class InitLoadingGameState : GameState
{
}
