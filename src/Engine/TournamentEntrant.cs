namespace Engine
{
	public class TournamentEntrant
	{
	}
}
