using System;

// The game's user as the server keeps it: gameData is the saved Engine.User's JSON.
public class RocketUser
{
	public enum AuthenticationType
	{
		Facebook = 1
	}

	public string ObjectId { get; set; }
	public string GameData { get; set; }
	public bool Migrated { get; set; }
	public DateTime? CreatedAt { get; set; }
	public DateTime? UpdatedAt { get; set; }
}
