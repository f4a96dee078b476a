/*
 * A lazily created singleton holding one TCP connection. Connect splits the address, waits up to
 * the timeout for the link, opens a line reader and an auto-flushing writer, sends a Join line and
 * raises OnNewTournaments. Every outgoing message goes through Send, and any failed connect, write
 * or read calls Disconnect, which resets the connection state so IsConnected turns false. All
 * calls block the caller's thread while they wait on the network.
 */
using System;
using System.IO;
using System.Net.Sockets;
using Engine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RTTournaments;
using UnityEngine;

// Client of the real-time tournament server at IPAddress ("host:port"), one JSON object a line each way.
// Without one (no address in the remote config) the game goes on without real-time tournaments.
public class RTTournamentManager
{
	/// <summary>
	/// Used for the connect wait and for the socket's send and receive timeouts alike.
	/// </summary>
	private const int TimeoutMs = 2000;
	private static RTTournamentManager instance;
	private TcpClient client;
	private StreamReader reader;
	private StreamWriter writer;

	public static RTTournamentManager Instance
	{
		get { return instance ?? (instance = new RTTournamentManager()); }
	}

	public event Action OnNewTournaments;
	public event Action<WeeklyLeaderboardData> OnWeeklyLeaderboardReceived;

	public string IPAddress { get; set; }
	public string FBId { get; private set; }
	public string PlayerName { get; private set; }

	public bool IsConnected
	{
		// Connected reflects the socket's last I/O, so a dropped server can still read as
		// connected until a send or read fails.
		get { return client != null && client.Connected; }
	}

	public bool CanConnect(UserManager users)
	{
		return users.GetExperiment("RTTournamentsMaster") > 0 && !string.IsNullOrEmpty(IPAddress) && !IsConnected;
	}

	public bool CanShow(UserManager users)
	{
		return users.GetExperiment("RTTournamentsMaster") > 0 && IsConnected;
	}

	public bool CanShowWeeklyLeaders(UserManager users)
	{
		// Needs only an address, not a live link, since the leaders dialog connects when there is
		// none.
		return users.GetExperiment("RTTournamentsMaster") > 0 && !string.IsNullOrEmpty(IPAddress);
	}

	public void Connect()
	{
		// "host:9000" gives a host and port 9000; no colon, extra colons or a non-numeric port
		// make Connect do nothing.
		string[] address = (IPAddress ?? string.Empty).Split(':');
		int port;
		if (IsConnected || address.Length != 2 || !int.TryParse(address[1], out port))
		{
			return;
		}
		try
		{
			client = new TcpClient { ReceiveTimeout = TimeoutMs, SendTimeout = TimeoutMs };
			if (!client.ConnectAsync(address[0], port).Wait(TimeoutMs))
			{
				Disconnect();
				return;
			}
			reader = new StreamReader(client.GetStream());
			// AutoFlush sends each WriteLine at once, so every message leaves as one whole line.
			writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
			User user = UserManager.Instance.User;
			TournamentPlayer player = user.TournamentCollection.UserPlayer;
			FBId = player != null ? player.FacebookId : null;
			PlayerName = player != null ? player.Name : null;
			Send(new { Type = "Join", user.UserID, Name = PlayerName, FacebookId = FBId, VIPTier = user.CalculateVIPTier() });
			if (OnNewTournaments != null)
			{
				OnNewTournaments();
			}
		}
		catch (Exception e)
		{
			Debug.LogWarning("Real-time tournaments unreachable at " + IPAddress + ": " + e.Message);
			Disconnect();
		}
	}

	public void Rejoin()
	{
		Disconnect();
		Connect();
	}

	public void RequestWeeklyLeaderboard()
	{
		if (!Send(new { Type = "WeeklyLeaderboard" }))
		{
			return;
		}
		try
		{
			string line = reader.ReadLine();
			if (line != null && OnWeeklyLeaderboardReceived != null)
			{
				// The handler runs on this thread, before RequestWeeklyLeaderboard returns.
				OnWeeklyLeaderboardReceived(JObject.Parse(line).ToObject<WeeklyLeaderboardData>());
			}
		}
		catch (Exception e)
		{
			Debug.LogWarning("Weekly leaderboard not received: " + e.Message);
			Disconnect();
		}
	}

	public void ClaimReward(string id)
	{
		Send(new { Type = "Claim", Id = id });
	}

	public void TryPostResults(Spin spin)
	{
		// The casts drop any fraction of the bet and the win.
		TryPostResults((int)spin.BetAmount, (long)spin.GetCreditsAwarded());
	}

	public void TryPostResults(int bet, long win)
	{
		Send(new { Type = "Spin", Bet = bet, Win = win });
	}

	private bool Send(object message)
	{
		if (!IsConnected)
		{
			return false;
		}
		try
		{
			writer.WriteLine(JsonConvert.SerializeObject(message));
			return true;
		}
		catch (Exception)
		{
			Disconnect();
			return false;
		}
	}

	private void Disconnect()
	{
		if (client != null)
		{
			client.Close();
		}
		client = null;
		reader = null;
		writer = null;
	}
}
