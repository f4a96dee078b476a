using System.Collections.Generic;
using System.IO;
using Engine;
using Newtonsoft.Json;

// The lobby side of the game's content (Bundles.bytes, JSON): its lobbies, high-roller machines, gifts and card colours.
public class BundleConfig
{
	public static Platform CurrentPlatform { get; set; }

	public BundleConfig()
	{
	}

	public BundleConfig(Stream stream)
	{
		using (StreamReader reader = new StreamReader(stream))
		{
			JsonConvert.PopulateObject(reader.ReadToEnd(), this);
		}
	}

	public int ConfigVersion { get; set; }
	public List<LobbyConfig> Lobbies { get; set; } = new List<LobbyConfig>();
	public List<HighRollerConfig> HighRollerConfigs { get; set; } = new List<HighRollerConfig>();
	public List<LobbyCardColor> LobbyCardColors { get; set; } = new List<LobbyCardColor>();
	public Dictionary<string, Resource> Gifts { get; set; } = new Dictionary<string, Resource>();
	public ConfigVariants<List<VIPLoungeConfig>> VIPLoungeConfigsVariants { get; set; } = new ConfigVariants<List<VIPLoungeConfig>>();
	public ConfigVariants<Dictionary<string, object>> AdThrottleVariants { get; set; } = new ConfigVariants<Dictionary<string, object>>();
	public ConfigVariants<Dictionary<string, object>> WatchToEarnConfigVariants { get; set; } = new ConfigVariants<Dictionary<string, object>>();

	[JsonIgnore]
	public List<VIPLoungeConfig> VIPLoungeConfigs
	{
		get { return VIPLoungeConfigsVariants.Current ?? new List<VIPLoungeConfig>(); }
	}

	public Resource GetGift(string giftId)
	{
		Resource gift;
		return giftId != null && Gifts.TryGetValue(giftId, out gift) ? gift : new Resource { Name = giftId, Count = 0 };
	}

	// The lobby the user is in; -1 is the VIP lounge, which has no lobby config.
	public LobbyConfig GetLobbyConfig(int lobby)
	{
		return lobby >= 0 && lobby < Lobbies.Count ? Lobbies[lobby] : null;
	}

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
