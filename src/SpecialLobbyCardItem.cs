/*
 * A lobby item for a special card: its click action, its image URL and its promo key.
 */
using Engine;

public class SpecialLobbyCardItem : LobbyItem
{
	public SpecialLobbyCardClickAction Action { get; set; }
	public string ImageUrl { get; set; }
	public string PromoKey { get; set; }
}
