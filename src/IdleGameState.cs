public class IdleGameState : SlotsGameState
{
}
