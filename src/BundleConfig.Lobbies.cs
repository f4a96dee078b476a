public partial class BundleConfig
{
	// The first lobby's scene says which lobby the game shows.
	public bool IsFullLobby()
	{
		return IsFirstLobby("LobbyFull");
	}

	public bool IsOrthoLobby()
	{
		return IsFirstLobby("LobbyOrtho");
	}

	public bool IsOrthoLobbyBigCards()
	{
		return IsFirstLobby("LobbyOrthoBigCards");
	}

	private bool IsFirstLobby(string filename)
	{
		return Lobbies.Count > 0 && string.Equals(Lobbies[0].Filename, filename, System.StringComparison.OrdinalIgnoreCase);
	}
}
