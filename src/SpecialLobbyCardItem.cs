using Engine;

public class SpecialLobbyCardItem : LobbyItem
{
}
