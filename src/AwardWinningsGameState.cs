public class AwardWinningsGameState : SlotsGameState
{
}
