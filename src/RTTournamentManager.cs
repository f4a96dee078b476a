public class RTTournamentManager
{
}
