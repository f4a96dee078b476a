// Stand-in for the real-time tournament server that RTTournamentManager talks to: TCP on 127.0.0.1, one JSON object a line
// each way. It runs when GAME_RT_PORT names its port: the server stand-in then serves the remote config (Config.txt) with
// "RTTournaments": { "Address": ["127.0.0.1:PORT"] } and listens there. "Join" names the connection's player; "Spin"
// { Bet, Win } counts into the player's current week (weeks start on Monday, 00:00 UTC); "WeeklyLeaderboard" answers the
// Current and Last boards: the player's rank (from 0, -1 without spins) by score (the week's wins), the score, the
// jackpot (a hundredth of the week's bets, for the week's first) and, for last week's first, the jackpot's claim until
// "Claim" { Id } takes it (once). All of it lives in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class RealTimeTournaments
	{
		const long JackpotShare = 100;
		static readonly object gate = new object();
		static readonly Dictionary<DateTime, Dictionary<string, long[]>> weeks = new Dictionary<DateTime, Dictionary<string, long[]>>();
		static readonly HashSet<string> claimed = new HashSet<string>();
		static TcpListener listener;

		public static Reply Config(Reply config)
		{
			string port = Environment.GetEnvironmentVariable("GAME_RT_PORT");
			if (config.Status != 200 || string.IsNullOrEmpty(port))
			{
				return config;
			}
			Listen(int.Parse(port, CultureInfo.InvariantCulture));
			JObject json = Jsons.Parse(Encoding.UTF8.GetString(config.Body).TrimStart('\uFEFF'));
			json["RTTournaments"] = new JObject { ["Address"] = new JArray("127.0.0.1:" + port) };
			return new Reply { Status = 200, Type = config.Type, Body = Encoding.UTF8.GetBytes(json.ToString(Formatting.None)) };
		}

		static void Listen(int port)
		{
			lock (gate)
			{
				if (listener != null && ((IPEndPoint)listener.LocalEndpoint).Port == port)
				{
					return;
				}
				listener = new TcpListener(IPAddress.Loopback, port);
				listener.Start();
				TcpListener current = listener;
				new Thread(() =>
				{
					while (true)
					{
						TcpClient client = current.AcceptTcpClient();
						new Thread(() => Talk(client)) { IsBackground = true }.Start();
					}
				}) { IsBackground = true }.Start();
			}
		}

		static void Talk(TcpClient client)
		{
			using (client)
			{
				StreamReader reader = new StreamReader(client.GetStream());
				StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
				string user = null, line;
				try
				{
					while ((line = reader.ReadLine()) != null)
					{
						JObject m = Jsons.Parse(line);
						DateTime week = Week(DateTime.UtcNow);
						lock (gate)
						{
							switch (Jsons.Text(m, "Type"))
							{
								case "Join": user = Jsons.Text(m, "UserID"); break;
								case "Spin": Count(Players(week), user, (long)m["Bet"], (long)m["Win"]); break;
								case "Claim": Claim(week.AddDays(-7), user, Jsons.Text(m, "Id")); break;
								case "WeeklyLeaderboard": writer.WriteLine(new JObject { ["Current"] = Board(week, user), ["Last"] = Board(week.AddDays(-7), user) }.ToString(Formatting.None)); break;
							}
						}
					}
				}
				catch (Exception)
				{
					// A broken line or connection ends the talk.
				}
			}
		}

		static void Count(Dictionary<string, long[]> players, string user, long bet, long win)
		{
			long[] spins;
			if (user == null)
			{
				return;
			}
			if (!players.TryGetValue(user, out spins))
			{
				players[user] = spins = new long[2];
			}
			spins[0] += bet;
			spins[1] += win;
		}

		static void Claim(DateTime week, string user, string id)
		{
			if (Board(week, user)["Claims"].Any(c => (string)c["Id"] == id))
			{
				claimed.Add(id);
			}
		}

		static DateTime Week(DateTime now)
		{
			return now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7));
		}

		static Dictionary<string, long[]> Players(DateTime week)
		{
			Dictionary<string, long[]> players;
			return weeks.TryGetValue(week, out players) ? players : weeks[week] = new Dictionary<string, long[]>();
		}

		static JObject Board(DateTime week, string user)
		{
			Dictionary<string, long[]> players = Players(week);
			long[] mine = null;
			int rank = user != null && players.TryGetValue(user, out mine) ? players.Values.Count(p => p[1] > mine[1]) : -1;
			long jackpot = players.Values.Sum(p => p[0]) / JackpotShare;
			string id = "jackpot-" + week.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "-" + user;
			JArray claims = new JArray();
			if (rank == 0 && week < Week(DateTime.UtcNow) && !claimed.Contains(id))
			{
				claims.Add(new JObject { ["Id"] = id, ["Amount"] = jackpot });
			}
			return new JObject { ["PlayerRank"] = rank, ["PlayerScore"] = mine != null ? mine[1] : 0, ["JackpotPrize"] = jackpot, ["StartTime"] = week, ["StopTime"] = week.AddDays(7), ["Claims"] = claims };
		}
	}
}
