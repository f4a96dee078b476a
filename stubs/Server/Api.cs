// Stand-in for the game's server: the routes of TalvirioCore (/1/..., /2/...) and of RocketParse (/1/classes/...), kept in memory.
// Request fields are read whatever their case or underscores (TalvirioConfig.JsonSettings decides them); replies use camelCase,
// which Newtonsoft.Json reads into the PascalCase response classes. Every success answers 200 (Parse creations 201).
// Shapes (TalvirioCore):
//   RocketNetworkResponse:  { id, sessionToken, networkIds: [ { network, id } ], networkData: { APPID: { totalSpend, level,
//                           vipTier, payerChurnProbability, medianWallet } } }; network: 1 Facebook, 2 device, 3 email.
//   DeviceRegisterResponse: { id, pushToken, appVersion, appPlatform }
//   ClaimIncentiveResponse: { response: "success" | "not_valid", rewardResource, rewardAmount, text, experimentNames, experimentValues }
//   MarqueeRewardsResponse: { playerId, level, tierPointsBalance, compsBalance, effectiveDate, expirationDate }
//   GetTournamentPlayerResponse: { tournamentPlayer: { screenName, networkId, gameUserId } }
//   GetTournamentLeaderboardResponse: { pool, opponents: [ TournamentRunResult ] }, TournamentRunResult: { tournamentPlayerResult:
//                           { screenName, networkId, gameUserId }, level, finalScore, finalSpend, finalSpins, runData, vipPoints }
//   RocketUserLoadResponse / RocketUserSaveResponse: { sessionIdentifier, user: { objectId, gameData, migrated, createdAt, updatedAt } }
//   ErrorResponse:          { code, error } with the HTTP status as code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using static GameServer.Jsons;

namespace GameServer
{
	public sealed class Api
	{
		const int EmailNetwork = 3;
		static readonly string[] GameDataFields = { "totalSpend", "level", "vipTier", "payerChurnProbability", "medianWallet" };

		readonly Files files;
		readonly Dictionary<string, JObject> accounts = new Dictionary<string, JObject>();
		readonly Dictionary<string, string> accountByNetwork = new Dictionary<string, string>();
		readonly Dictionary<string, string> accountBySession = new Dictionary<string, string>();
		readonly Dictionary<string, JObject> devices = new Dictionary<string, JObject>();
		readonly HashSet<string> claims = new HashSet<string>();
		readonly HashSet<string> marqueeLinks = new HashSet<string>();
		readonly Dictionary<string, JObject> tournamentPlayers = new Dictionary<string, JObject>();
		readonly Dictionary<string, Dictionary<string, JObject>> results = new Dictionary<string, Dictionary<string, JObject>>();
		readonly Dictionary<string, JObject> users = new Dictionary<string, JObject>();
		readonly Dictionary<string, string> userByNetwork = new Dictionary<string, string>();
		readonly HashSet<string> userSessions = new HashSet<string>();
		readonly Dictionary<string, Dictionary<string, JObject>> classes = new Dictionary<string, Dictionary<string, JObject>>();

		public Api(string root)
		{
			files = new Files(root);
		}

		public Reply Route(Call c)
		{
			string[] p = c.Path;
			if (Is(c, "POST", "1", "accounts", "identify")) return Identify(c);
			if (Is(c, "POST", "1", "accounts", "save")) return SaveAccount(c);
			if (Is(c, "GET", "1", "accounts", "me")) return GetAccount(c);
			if (Is(c, "POST", "1", "accounts", "email")) return AddEmail(c);
			if (Is(c, "POST", "1", "devices")) return Device(c, NewId());
			if (Is(c, "PUT", "1", "devices", "*")) return Device(c, p[2]);
			if (Is(c, "PUT", "1", "incentives", "links", "*")) return ClaimIncentive(c, p[3]);
			if (Is(c, "POST", "1", "marquee", "link")) return LinkMarquee(c);
			if (Is(c, "GET", "1", "marquee", "info", "*")) return MarqueeInfo(p[3]);
			if (Is(c, "POST", "1", "tournaments", "players")) return SaveTournamentPlayer(c, null);
			if (Is(c, "GET", "1", "tournaments", "players", "*")) return GetTournamentPlayer(p[3]);
			if (Is(c, "PUT", "1", "tournaments", "players", "*")) return SaveTournamentPlayer(c, p[3]);
			if (Is(c, "POST", "1", "tournaments", "*", "results")) return PostResult(c, p[2]);
			if (Is(c, "GET", "1", "tournaments", "*", "*")) return Leaderboard(p[2], p[3]);
			if (Is(c, "POST", "1", "login")) return Login(c, false);
			if (Is(c, "POST", "1", "users")) return Login(c, true);
			if (Is(c, "GET", "1", "users", "*")) return GetUser(p[2]);
			if (Is(c, "PUT", "1", "users", "*")) return SaveUser(c, p[2]);
			if (Is(c, "POST", "2", "purchases", "verify", "*")) return Reply.Error(400, "purchase not verified (" + p[3] + "): the stand-in server verifies no purchase");
			if (p.Length >= 3 && p.Length <= 4 && p[0] == "1" && p[1] == "classes") return Parse(c);
			if (p.Length == 0 && c.Method == "POST") return files.PostBlob(c);
			if (c.Method == "GET" && p.Length > 0 && p[p.Length - 1] == "Config.txt") return RealTimeTournaments.Config(files.Get(c));
			if (c.Method == "GET" || c.Method == "HEAD") return files.Get(c);
			return Reply.Error(404, "no route: " + c.Method + " /" + string.Join("/", p));
		}

		static bool Is(Call c, string method, params string[] pattern)
		{
			if (c.Method != method || c.Path.Length != pattern.Length)
			{
				return false;
			}
			for (int i = 0; i < pattern.Length; i++)
			{
				if (pattern[i] != "*" && pattern[i] != c.Path[i])
				{
					return false;
				}
			}
			return true;
		}

		// Rocket network accounts: one per player across games, found by any of its network ids.

		Reply Identify(Call c)
		{
			JArray ids = Field(c.Json(), "ids") as JArray;
			if (ids == null || ids.Count == 0)
			{
				return Reply.Error(400, "ids missing");
			}
			JObject account = null;
			List<Tuple<int, string>> keys = new List<Tuple<int, string>>();
			foreach (JToken entry in ids)
			{
				int network;
				string id = Text(Field(entry, "authData"), "networkId");
				if (!int.TryParse(Text(entry, "authNetwork"), out network) || string.IsNullOrEmpty(id))
				{
					return Reply.Error(400, "each id needs authNetwork and authData.networkId");
				}
				keys.Add(Tuple.Create(network, id));
				string accountId;
				if (account == null && accountByNetwork.TryGetValue(network + ":" + id, out accountId))
				{
					account = accounts[accountId];
				}
			}
			if (account == null)
			{
				account = new JObject { ["id"] = NewId(), ["networkIds"] = new JArray(), ["networkData"] = new JObject() };
				accounts[(string)account["id"]] = account;
			}
			foreach (Tuple<int, string> key in keys)
			{
				Link(account, key.Item1, key.Item2);
			}
			string session = NewId();
			accountBySession[session] = (string)account["id"];
			return AccountReply(account, session);
		}

		void Link(JObject account, int network, string id)
		{
			string key = network + ":" + id;
			string previous;
			if (accountByNetwork.TryGetValue(key, out previous))
			{
				if (previous == (string)account["id"])
				{
					return;
				}
				JArray previousIds = (JArray)accounts[previous]["networkIds"];
				previousIds.Where(n => (int)n["network"] == network && (string)n["id"] == id).ToList().ForEach(n => n.Remove());
			}
			accountByNetwork[key] = (string)account["id"];
			((JArray)account["networkIds"]).Add(new JObject { ["network"] = network, ["id"] = id });
		}

		JObject Me(Call c)
		{
			string session = c.Header("x-rocket-session-id");
			string id;
			return session != null && accountBySession.TryGetValue(session, out id) ? accounts[id] : null;
		}

		static Reply AccountReply(JObject account, string session)
		{
			JObject reply = (JObject)account.DeepClone();
			reply["sessionToken"] = session;
			return Reply.Ok(reply);
		}

		static Reply NoSession()
		{
			return Reply.Error(401, "no valid x-rocket-session-id");
		}

		Reply SaveAccount(Call c)
		{
			JObject account = Me(c);
			if (account == null)
			{
				return NoSession();
			}
			JObject body = c.Json();
			JObject networkData = (JObject)account["networkData"];
			string app = c.Header("x-rocket-app-id") ?? "default";
			JObject data = networkData[app] as JObject ?? new JObject();
			foreach (string name in GameDataFields)
			{
				JToken value = Field(body, name);
				data[name] = value != null ? value.DeepClone() : data[name] ?? 0;
			}
			networkData[app] = data;
			return AccountReply(account, c.Header("x-rocket-session-id"));
		}

		Reply GetAccount(Call c)
		{
			JObject account = Me(c);
			return account == null ? NoSession() : AccountReply(account, c.Header("x-rocket-session-id"));
		}

		Reply AddEmail(Call c)
		{
			JObject account = Me(c);
			if (account == null)
			{
				return NoSession();
			}
			string email = Text(c.Json(), "email");
			if (string.IsNullOrWhiteSpace(email) || !email.Contains('@'))
			{
				return Reply.Error(400, "not an email address: " + email);
			}
			Link(account, EmailNetwork, email.Trim());
			return AccountReply(account, c.Header("x-rocket-session-id"));
		}

		Reply Device(Call c, string id)
		{
			JObject device = Copy(c.Json(), new JObject { ["id"] = id }, "pushToken", "appVersion", "appPlatform");
			devices[id] = device;
			return Reply.Ok(device);
		}

		// Deep-link rewards and Marquee Rewards members: read from the files folder, claimed or linked in memory.

		Reply ClaimIncentive(Call c, string linkId)
		{
			JObject account = Me(c);
			string claimer = account != null ? (string)account["id"] : c.Header("x-rocket-support-id") ?? string.Empty;
			JObject link = files.ReadJson("incentives", linkId + ".json");
			if (link == null || !claims.Add(claimer + "/" + linkId))
			{
				return Reply.Ok(new JObject { ["response"] = "not_valid" });
			}
			JObject reply = Copy(link, new JObject { ["response"] = "success" }, "rewardResource", "rewardAmount", "text", "experimentNames", "experimentValues");
			return Reply.Ok(reply);
		}

		Reply LinkMarquee(Call c)
		{
			JObject body = c.Json();
			string player = Text(body, "playerId");
			JObject member = string.IsNullOrEmpty(player) ? null : files.ReadJson("marquee", player + ".json");
			if (member == null || Text(member, "birthday") != Text(body, "birthday"))
			{
				return Reply.Error(400, "The account details supplied were invalid");
			}
			marqueeLinks.Add(player);
			return MarqueeReply(player, member);
		}

		Reply MarqueeInfo(string player)
		{
			JObject member = marqueeLinks.Contains(player) ? files.ReadJson("marquee", player + ".json") : null;
			return member == null ? Reply.Error(404, "no linked Marquee Rewards account " + player) : MarqueeReply(player, member);
		}

		static Reply MarqueeReply(string player, JObject member)
		{
			return Reply.Ok(Copy(member, new JObject { ["playerId"] = player }, "level", "tierPointsBalance", "compsBalance", "effectiveDate", "expirationDate"));
		}

		// Tournaments: players by game user id, and each bracket's latest result per player.

		static JObject Player(JToken from, string gameUserId)
		{
			JObject player = Copy(from, new JObject(), "screenName", "networkId", "gameUserId");
			if (gameUserId != null)
			{
				player["gameUserId"] = gameUserId;
			}
			return string.IsNullOrEmpty((string)player["gameUserId"]) ? null : player;
		}

		Reply GetTournamentPlayer(string gameUserId)
		{
			JObject player;
			if (!tournamentPlayers.TryGetValue(gameUserId, out player))
			{
				return Reply.Error(404, "no tournament player " + gameUserId);
			}
			return Reply.Ok(new JObject { ["tournamentPlayer"] = player.DeepClone() });
		}

		// POST creates (or replaces) a player; PUT updates an existing one and answers 404 for an unknown one.
		Reply SaveTournamentPlayer(Call c, string gameUserId)
		{
			JObject player = Player(Field(c.Json(), "tournamentPlayer"), gameUserId);
			if (player == null)
			{
				return Reply.Error(400, "tournamentPlayer.gameUserId missing");
			}
			if (gameUserId != null && !tournamentPlayers.ContainsKey(gameUserId))
			{
				return Reply.Error(404, "no tournament player " + gameUserId);
			}
			tournamentPlayers[(string)player["gameUserId"]] = player;
			return Reply.Ok(new JObject { ["tournamentPlayer"] = player.DeepClone() });
		}

		Reply PostResult(Call c, string bracket)
		{
			JObject body = c.Json();
			JObject player = Player(Field(body, "tournamentPlayer"), null);
			if (player == null)
			{
				return Reply.Error(400, "tournamentPlayer.gameUserId missing");
			}
			JObject result = Copy(body, new JObject { ["tournamentPlayerResult"] = player }, "level", "finalScore", "finalSpend", "finalSpins", "runData", "vipPoints");
			if (!results.ContainsKey(bracket))
			{
				results[bracket] = new Dictionary<string, JObject>();
			}
			results[bracket][(string)player["gameUserId"]] = result;
			return Reply.Ok(result);
		}

		// The other players' results in the bracket; the pool is the sum of their spend.
		Reply Leaderboard(string bracket, string gameUserId)
		{
			JArray opponents = new JArray();
			double pool = 0;
			Dictionary<string, JObject> bracketResults;
			if (results.TryGetValue(bracket, out bracketResults))
			{
				foreach (KeyValuePair<string, JObject> entry in bracketResults.Where(r => r.Key != gameUserId))
				{
					opponents.Add(entry.Value.DeepClone());
					double spend;
					pool += double.TryParse(Text(entry.Value, "finalSpend"), NumberStyles.Float, CultureInfo.InvariantCulture, out spend) ? spend : 0;
				}
			}
			return Reply.Ok(new JObject { ["pool"] = pool, ["opponents"] = opponents });
		}

		// The game's users (TalvirioPersistence): found by authNetwork and authData.networkId; gameData is the saved user's JSON.

		Reply Login(Call c, bool create)
		{
			JObject body = c.Json();
			string network = Text(body, "authNetwork");
			string networkId = Text(Field(body, "authData"), "networkId");
			if (network == null || string.IsNullOrEmpty(networkId))
			{
				return Reply.Error(400, "authNetwork and authData.networkId needed");
			}
			string key = network + ":" + networkId;
			string objectId;
			if (!userByNetwork.TryGetValue(key, out objectId))
			{
				if (!create)
				{
					return Reply.Error(404, "no user for network id " + key);
				}
				objectId = NewId();
				users[objectId] = new JObject { ["objectId"] = objectId, ["gameData"] = null, ["migrated"] = false, ["createdAt"] = Now(), ["updatedAt"] = Now() };
				userByNetwork[key] = objectId;
			}
			string session = NewId();
			userSessions.Add(objectId + "/" + session);
			return Reply.Ok(new JObject { ["sessionIdentifier"] = session, ["user"] = users[objectId].DeepClone() });
		}

		Reply GetUser(string objectId)
		{
			JObject user;
			return users.TryGetValue(objectId, out user) ? Reply.Ok(new JObject { ["user"] = user.DeepClone() }) : Reply.Error(404, "no user " + objectId);
		}

		Reply SaveUser(Call c, string objectId)
		{
			JObject user;
			if (!users.TryGetValue(objectId, out user))
			{
				return Reply.Error(404, "no user " + objectId);
			}
			JObject body = c.Json();
			string session = Text(body, "sessionIdentifier");
			if (session != null && !userSessions.Contains(objectId + "/" + session))
			{
				return Reply.Error(401, "session " + session + " is not this user's");
			}
			if (Field(body, "gameData") != null)
			{
				user["gameData"] = Text(body, "gameData");
			}
			if (Field(body, "migrated") != null)
			{
				user["migrated"] = Field(body, "migrated").DeepClone();
			}
			user["updatedAt"] = Now();
			return Reply.Ok(new JObject { ["sessionIdentifier"] = session, ["user"] = user.DeepClone() });
		}

		// Parse (RocketParse): every call is a POST whose JSON body names the real verb in "_method".

		Reply Parse(Call c)
		{
			JObject body = c.Json();
			string method = body["_method"] != null ? ((string)body["_method"]).ToUpperInvariant() : c.Method;
			// Every underscore field is dropped without being checked, so calls pass without
			// _ApplicationId or any key; Parse Server requires these and rejects calls without
			// them as unauthorized.
			body.Properties().Where(p => p.Name.StartsWith("_")).ToList().ForEach(p => p.Remove());
			string className = c.Path[2];
			string id = c.Path.Length > 3 ? c.Path[3] : null;
			Dictionary<string, JObject> table;
			if (!classes.TryGetValue(className, out table))
			{
				classes[className] = table = new Dictionary<string, JObject>();
			}
			JObject found = null;
			if (id != null && !table.TryGetValue(id, out found))
			{
				return ParseError(404, 101, "object not found for " + method.ToLowerInvariant());
			}
			switch (method)
			{
				case "GET":
					if (found != null)
					{
						return Reply.Ok(found);
					}
					JToken where = c.Query("where") != null ? new JValue(c.Query("where")) : body["where"];
					JObject constraints = where as JObject ?? (where != null && where.Type == JTokenType.String && ((string)where).Trim().Length > 0 ? Jsons.Parse((string)where) : new JObject());
					// Only where is applied here. Order, limit, skip, count, keys and include are
					// ignored and every match is returned, while Parse Server honours them and
					// returns at most 100 results by default.
					return Reply.Ok(new JObject { ["results"] = new JArray(table.Values.Where(o => Matches(o, constraints))) });
				case "POST":
					if (found != null)
					{
						break;
					}
					return className == "_User" && body["authData"] is JObject ? SignIn(table, body) : Reply.Json(201, Created(Create(table, body)));
				case "PUT":
					if (found == null)
					{
						break;
					}
					// Values are stored as sent. Parse update operations such as Increment, Add or
					// Delete, sent as an __op object, are saved as that object instead of being
					// applied as Parse Server does.
					foreach (JProperty property in body.Properties().Where(p => p.Name != "objectId" && p.Name != "createdAt"))
					{
						found[property.Name] = property.Value;
					}
					found["updatedAt"] = Now();
					return Reply.Ok(new JObject { ["updatedAt"] = found["updatedAt"] });
				case "DELETE":
					if (found == null)
					{
						break;
					}
					table.Remove(id);
					return Reply.Ok(new JObject());
			}
			return ParseError(400, 107, "unsupported " + method + " on /" + string.Join("/", c.Path));
		}

		static Reply ParseError(int status, int code, string message)
		{
			return Reply.Json(status, new JObject { ["code"] = code, ["error"] = message });
		}

		static JObject Create(Dictionary<string, JObject> table, JObject body)
		{
			JObject created = (JObject)body.DeepClone();
			created["objectId"] = NewId();
			created["createdAt"] = created["updatedAt"] = Now();
			table[(string)created["objectId"]] = created;
			return created;
		}

		static JObject Created(JObject created)
		{
			return new JObject { ["objectId"] = created["objectId"], ["createdAt"] = created["createdAt"] };
		}

		// Log in the _User whose authData names the same provider id, or sign one up (201).
		static Reply SignIn(Dictionary<string, JObject> table, JObject body)
		{
			JObject auth = (JObject)body["authData"];
			// authData is matched by provider id alone and never checked with the provider, while
			// Parse Server validates it before logging in or signing up.
			JObject user = table.Values.FirstOrDefault(u => auth.Properties().Any(p => Text(p.Value, "id") != null && Text(u["authData"]?[p.Name], "id") == Text(p.Value, "id")));
			int status = 200;
			if (user == null)
			{
				user = Create(table, body);
				user["username"] = NewId();
				status = 201;
			}
			else
			{
				user["authData"] = auth;
				user["updatedAt"] = Now();
			}
			JObject reply = (JObject)user.DeepClone();
			// The token is kept nowhere, unlike Parse Server, which stores it as a _Session and
			// accepts it on later calls.
			reply["sessionToken"] = "r:" + NewId();
			return Reply.Json(status, reply);
		}

		static bool Matches(JObject obj, JObject constraints)
		{
			// Every constraint must hold. A plain value must deep-equal the field, whereas Parse
			// also matches an array field that contains that value.
			foreach (JProperty constraint in constraints.Properties())
			{
				JToken value = obj[constraint.Name];
				JObject ops = constraint.Value as JObject;
				if (ops != null && ops.Properties().Any(o => o.Name.StartsWith("$")))
				{
					if (!ops.Properties().All(o => Test(value, o.Name, o.Value)))
					{
						return false;
					}
				}
				else if (!JToken.DeepEquals(value, constraint.Value))
				{
					return false;
				}
			}
			return true;
		}

		static bool Test(JToken value, string op, JToken arg)
		{
			// Only these operators are handled. Any other, such as Parse's $regex, $all or $near,
			// makes its constraint fail instead of being applied.
			switch (op)
			{
				case "$ne": return !JToken.DeepEquals(value, arg);
				// The whole field value is compared, so an array field matches only if that exact
				// array is listed, while Parse matches when any of its elements is in the list.
				case "$in": return arg is JArray && arg.Any(a => JToken.DeepEquals(value, a));
				case "$nin": return !(arg is JArray && arg.Any(a => JToken.DeepEquals(value, a)));
				case "$exists": return (value != null && value.Type != JTokenType.Null) == (bool)arg;
				case "$lt": return value != null && Compare(value, arg) < 0;
				case "$lte": return value != null && Compare(value, arg) <= 0;
				case "$gt": return value != null && Compare(value, arg) > 0;
				case "$gte": return value != null && Compare(value, arg) >= 0;
			}
			return false;
		}

		// Numbers by value; dates ({ "__type": "Date", "iso" }) and strings by their text.
		static int Compare(JToken a, JToken b)
		{
			if ((a.Type == JTokenType.Integer || a.Type == JTokenType.Float) && (b.Type == JTokenType.Integer || b.Type == JTokenType.Float))
			{
				return ((double)a).CompareTo((double)b);
			}
			string x = a is JObject ? (string)a["iso"] : a.ToString();
			string y = b is JObject ? (string)b["iso"] : b.ToString();
			return string.CompareOrdinal(x, y);
		}
	}
}
