namespace Engine
{
	public class AnticipationResults
	{
	}
}
