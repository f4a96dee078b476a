namespace Engine
{
	public class TournamentConfig
	{
	}
}
