namespace Engine
{
	public class TournamentPlayer
	{
	}
}
