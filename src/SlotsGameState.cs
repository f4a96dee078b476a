public class SlotsGameState : GameState
{
}
