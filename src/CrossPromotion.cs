public class CrossPromotion
{
	public enum Placement
	{
		LobbyDialog,
		LobbyCard,
		Machine,
		Ooc,
		OocDialog
	}
}
