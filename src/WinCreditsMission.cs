public class WinCreditsMission : Mission
{
	public enum DuringType
	{
		All,
		FreeSpin,
		Bonus
	}
}
