namespace Engine
{
	public class TournamentDataPoint
	{
	}
}
