// Stand-in for the Facebook SDK: the graph of the one user named by GAME_FB_USER (profile, friends, requests, permissions).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Facebook.Unity
{
	internal static class FacebookGraph
	{
		private class Field
		{
			public string Name;
			public List<Field> Fields;
			public Dictionary<string, string> Modifiers = new Dictionary<string, string>();
		}

		private static JObject user;
		private static List<JObject> requests = new List<JObject>();
		private static readonly HashSet<string> permissions = new HashSet<string>();
		private static int requestCount;

		/// <summary>
		/// Gives null when GAME_FB_USER is unset, names no file, holds unparsable JSON, or has no
		/// id.
		/// </summary>
		internal static JObject ReadUserFile()
		{
			string path = Environment.GetEnvironmentVariable("GAME_FB_USER");
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				return null;
			}
			try
			{
				var data = JObject.Parse(File.ReadAllText(path));
				return string.IsNullOrEmpty((string)data["id"]) ? null : data;
			}
			catch (Exception)
			{
				return null;
			}
		}

		// A valid token of the user that the setting still names.
		internal static bool HasSession()
		{
			AccessToken token = AccessToken.CurrentAccessToken;
			JObject named = token != null && token.ExpirationTime > DateTime.UtcNow ? ReadUserFile() : null;
			return named != null && (string)named["id"] == token.UserId;
		}

		/// <summary>
		/// Logging in again with the same id keeps the earlier permissions and request list; a
		/// different id clears the permissions and copies the requests afresh from the file.
		/// </summary>
		internal static void SignIn(JObject data, IEnumerable<string> granted)
		{
			if (user == null || (string)user["id"] != (string)data["id"])
			{
				permissions.Clear();
				requests = ((data["requests"] as JArray) ?? new JArray()).OfType<JObject>().Select(r => (JObject)r.DeepClone()).ToList();
			}
			user = data;
			permissions.Add("public_profile");
			permissions.UnionWith(granted ?? Enumerable.Empty<string>());
		}

		internal static IEnumerable<string> Permissions
		{
			get { return permissions; }
		}

		/// <summary>
		/// Only GET reads and single-segment DELETE are served; any POST fails with code 100,
		/// unlike the Graph API, which accepts posts.
		/// </summary>
		internal static FacebookResult Call(string query, HttpMethod method)
		{
			AccessToken token = AccessToken.CurrentAccessToken;
			if (user == null || !HasSession())
			{
				return FacebookResult.Failure(2500, "An active access token must be used to query information about the current user.");
			}
			string path = query ?? string.Empty;
			var parameters = new Dictionary<string, string>();
			int mark = path.IndexOf('?');
			if (mark >= 0)
			{
				foreach (string pair in path.Substring(mark + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
				{
					int eq = pair.IndexOf('=');
					parameters[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1));
				}
				path = path.Substring(0, mark);
			}
			string accessToken;
			if (parameters.TryGetValue("access_token", out accessToken) && accessToken != token.TokenString)
			{
				return FacebookResult.Failure(190, "Invalid OAuth access token.");
			}
			string fieldText;
			List<Field> fields = null;
			if (parameters.TryGetValue("fields", out fieldText))
			{
				int pos = 0;
				fields = ParseFields(fieldText, ref pos);
			}
			string[] segments = path.Trim('/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (segments.Length == 0)
			{
				return FacebookResult.Failure(100, "Unsupported get request.");
			}
			if (method == HttpMethod.DELETE)
			{
				return segments.Length == 1 ? DeleteRequest(segments[0]) : FacebookResult.Failure(100, "Unsupported delete request.");
			}
			if (method != HttpMethod.GET)
			{
				return FacebookResult.Failure(100, "Unsupported post request.");
			}
			JObject target = FindPerson(segments[0]);
			if (target == null)
			{
				return FacebookResult.Failure(803, "(#803) Some of the aliases you requested do not exist: " + segments[0]);
			}
			if (segments.Length == 1)
			{
				return new FacebookResult(Render(target, fields));
			}
			if (target != user)
			{
				return FacebookResult.Failure(100, "(#100) Unknown edge " + segments[1] + " of " + segments[0]);
			}
			switch (segments[1])
			{
				case "friends":
				case "invitable_friends":
					return new FacebookResult(Edge(segments[1], new Field { Name = segments[1], Fields = fields }));
				case "apprequests":
					return new FacebookResult(new JObject { ["data"] = new JArray(requests.Select(r => r.DeepClone())) });
				case "permissions":
					return new FacebookResult(new JObject { ["data"] = new JArray(permissions.Select(p => new JObject { ["permission"] = p, ["status"] = "granted" })) });
				case "likes":
					var likes = ((user["likes"] as JArray) ?? new JArray()).Select(l => l.Type == JTokenType.Object ? l.DeepClone() : new JObject { ["id"] = (string)l });
					if (segments.Length > 2)
					{
						likes = likes.Where(l => (string)l["id"] == segments[2]);
					}
					return new FacebookResult(new JObject { ["data"] = new JArray(likes) });
				default:
					return FacebookResult.Failure(100, "(#100) Unknown edge " + segments[1] + " of " + segments[0]);
			}
		}

		internal static FacebookResult SendRequest(string message, IEnumerable<string> to)
		{
			if (user == null || !HasSession())
			{
				return FacebookResult.Failure(2500, "An active access token must be used to send app requests.");
			}
			var recipients = (to ?? Enumerable.Empty<string>()).Where(id => Friends().Any(f => (string)f["id"] == id)).ToList();
			if (recipients.Count == 0)
			{
				return FacebookResult.Failure(100, "(#100) No valid recipients for the app request.");
			}
			requestCount++;
			string requestId = (100000 + requestCount).ToString();
			UnityEngine.Debug.Log("[Facebook] App request " + requestId + " \"" + message + "\" sent to " + string.Join(", ", recipients));
			return new FacebookResult(new JObject { ["request"] = requestId, ["to"] = new JArray(recipients) });
		}

		private static FacebookResult DeleteRequest(string id)
		{
			string userSuffix = "_" + (string)user["id"];
			JObject request = requests.FirstOrDefault(r => (string)r["id"] == id || (string)r["id"] + userSuffix == id || (string)r["id"] == id + userSuffix);
			if (request == null)
			{
				return FacebookResult.Failure(803, "(#803) Some of the aliases you requested do not exist: " + id);
			}
			requests.Remove(request);
			return new FacebookResult(new JObject { ["success"] = true });
		}

		private static IEnumerable<JObject> Friends()
		{
			return ((user["friends"] as JArray) ?? new JArray()).OfType<JObject>();
		}

		private static JObject FindPerson(string id)
		{
			if (id == "me" || id == (string)user["id"])
			{
				return user;
			}
			return Friends().FirstOrDefault(f => (string)f["id"] == id);
		}

		/// <summary>
		/// The limit modifier trims data, but no paging cursors are returned; a limit that doesn't
		/// parse leaves limit at 0, so limit(abc) gives empty data while total_count still counts
		/// every match.
		/// </summary>
		private static JObject Edge(string name, Field field)
		{
			var list = new List<JObject>();
			if (permissions.Contains("user_friends"))
			{
				bool installed = name == "friends";
				list = Friends().Where(f => ((bool?)f["installed"] ?? true) == installed).ToList();
			}
			int limit = int.MaxValue;
			string limitText;
			if (field.Modifiers.TryGetValue("limit", out limitText))
			{
				int.TryParse(limitText, out limit);
			}
			return new JObject
			{
				["data"] = new JArray(list.Take(limit).Select(f => Render(f, field.Fields))),
				["summary"] = new JObject { ["total_count"] = list.Count },
			};
		}

		private static JObject Render(JObject person, List<Field> fields)
		{
			var result = new JObject();
			foreach (Field field in fields ?? new List<Field> { new Field { Name = "id" }, new Field { Name = "name" } })
			{
				JToken value = Value(person, field);
				if (value != null)
				{
					result[field.Name] = value;
				}
			}
			return result;
		}

		private static JToken Value(JObject person, Field field)
		{
			string id = (string)person["id"];
			string[] names = ((string)person["name"] ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			switch (field.Name)
			{
				case "id":
					return id;
				case "first_name":
					return person["first_name"] ?? (names.Length > 0 ? names[0] : null);
				case "last_name":
					return person["last_name"] ?? (names.Length > 1 ? names[names.Length - 1] : null);
				case "installed":
					return person == user ? (JToken)true : person["installed"] ?? true;
				case "email":
					return person == user && !permissions.Contains("email") ? null : person["email"];
				case "picture":
					string size = string.Join("&", field.Modifiers.Where(m => m.Key == "width" || m.Key == "height" || m.Key == "type").Select(m => m.Key + "=" + m.Value));
					string url = "https://graph.facebook.com/" + id + "/picture" + (size.Length > 0 ? "?" + size : string.Empty);
					return person["picture"]?.DeepClone() ?? new JObject { ["data"] = new JObject { ["url"] = url, ["is_silhouette"] = false } };
				case "friends":
				case "invitable_friends":
					return person == user ? Edge(field.Name, field) : null;
				default:
					return person[field.Name]?.DeepClone();
			}
		}

		/// <summary>
		/// Nesting comes only from .fields(...): friends.limit(2).fields(id,name) gives friends
		/// with limit 2 and two subfields, while the Graph API's brace form friends{name} stays one
		/// unknown field name.
		/// </summary>
		private static List<Field> ParseFields(string text, ref int pos)
		{
			var list = new List<Field>();
			while (pos < text.Length && text[pos] != ')')
			{
				var field = new Field { Name = ReadName(text, ref pos) };
				while (pos < text.Length && text[pos] == '.')
				{
					pos++;
					string modifier = ReadName(text, ref pos);
					if (pos < text.Length && text[pos] == '(')
					{
						pos++;
						if (modifier == "fields")
						{
							field.Fields = ParseFields(text, ref pos);
						}
						else
						{
							int end = text.IndexOf(')', pos);
							end = end < 0 ? text.Length : end;
							field.Modifiers[modifier] = text.Substring(pos, end - pos);
							pos = end;
						}
						pos++;
					}
				}
				if (field.Name.Length > 0)
				{
					list.Add(field);
				}
				if (pos < text.Length && text[pos] == ',')
				{
					pos++;
				}
			}
			return list;
		}

		private static string ReadName(string text, ref int pos)
		{
			int start = pos;
			while (pos < text.Length && ".,()".IndexOf(text[pos]) < 0)
			{
				pos++;
			}
			if (pos == start && pos < text.Length && text[pos] == '(')
			{
				pos++;
			}
			return text.Substring(start, pos - start).Trim();
		}
	}
}
