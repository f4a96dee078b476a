// Stand-in for the game's server: the HTTP listener on 127.0.0.1, request and reply plumbing, the CDN's files and the blob upload.
// Start: `dotnet run --project stubs/Server [PORT [FILES]]`; it prints "listening on http://127.0.0.1:PORT" once ready and
// runs until killed. The engine stand-in sends the game's web requests here when GAME_SERVER_URL=http://127.0.0.1:PORT.
//   PORT:  first argument, else env GAME_SERVER_PORT, else 5080.
//   FILES: second argument, else env GAME_SERVER_FILES, else the "files" folder beside the program (stubs/Server/files is
//          copied there on build). A GET answers the file at the request's path (query ignored), e.g. the CDN's
//          /SlotsSlotsSlots/Content/1.10.1/Config.txt or /CrossGameConfig/1/CrossGameConfig.txt; a missing file answers 404.
//          Its Content/1.10.1/Bundles.bytes is src/Resources/Bundles.bytes with the next ConfigVersion (the newer lobby
//          config that the lobby downloads and keeps): keep the rest of the two the same.
//          The same folder holds what the server knows but the game never saves: incentives/LINKID.json (a deep-link reward,
//          the ClaimIncentiveResponse fields) and marquee/PLAYERID.json (a Marquee Rewards member, with its "birthday").
// Everything the game saves lives in memory only (see Api.cs). Errors answer { "code": STATUS, "error": "..." }.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			string files = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("GAME_SERVER_FILES");
			port = string.IsNullOrEmpty(port) ? "5080" : int.Parse(port, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
			files = Path.GetFullPath(string.IsNullOrEmpty(files) ? Path.Combine(AppContext.BaseDirectory, "files") : files);

			Api api = new Api(files);
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Console.WriteLine("listening on http://127.0.0.1:" + port);
			while (true)
			{
				Serve(api, listener.GetContext());
			}
		}

		static void Serve(Api api, HttpListenerContext context)
		{
			Reply reply;
			try
			{
				reply = api.Route(new Call(context.Request));
			}
			catch (JsonException e)
			{
				reply = Reply.Error(400, "bad JSON body: " + e.Message);
			}
			catch (Exception e)
			{
				reply = Reply.Error(500, e.GetType().Name + ": " + e.Message);
			}
			try
			{
				HttpListenerResponse response = context.Response;
				response.StatusCode = reply.Status;
				response.ContentType = reply.Type;
				response.ContentLength64 = reply.Body.Length;
				if (context.Request.HttpMethod != "HEAD")
				{
					response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
				}
				response.Close();
			}
			catch (Exception)
			{
				context.Response.Abort();
			}
		}
	}

	public sealed class Call
	{
		public readonly string Method;
		public readonly string[] Path;
		public readonly NameValueCollection Headers;
		public readonly string ContentType;
		public readonly byte[] Body;
		readonly string query;

		public Call(HttpListenerRequest request)
		{
			Method = request.HttpMethod.ToUpperInvariant();
			Path = Array.ConvertAll(request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries), Uri.UnescapeDataString);
			Headers = request.Headers;
			ContentType = request.ContentType;
			query = request.Url.Query;
			MemoryStream body = new MemoryStream();
			request.InputStream.CopyTo(body);
			Body = body.ToArray();
		}

		public string Header(string name)
		{
			string value = Headers[name];
			return string.IsNullOrEmpty(value) ? null : value;
		}

		public string Query(string name)
		{
			foreach (string pair in query.TrimStart('?').Split('&'))
			{
				int at = pair.IndexOf('=');
				if (at > 0 && Uri.UnescapeDataString(pair.Substring(0, at)) == name)
				{
					return Uri.UnescapeDataString(pair.Substring(at + 1));
				}
			}
			return null;
		}

		// A JSON body.
		public JObject Json()
		{
			string text = Encoding.UTF8.GetString(Body).Trim();
			return text.Length == 0 ? new JObject() : Jsons.Parse(text);
		}

		// A multipart or url-encoded form (WWWForm).
		public Dictionary<string, byte[]> Form()
		{
			Dictionary<string, byte[]> form = new Dictionary<string, byte[]>();
			Match boundary = Regex.Match(ContentType ?? string.Empty, "boundary=\"?([^\";]+)");
			if (!boundary.Success)
			{
				foreach (string pair in Encoding.UTF8.GetString(Body).Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					string[] parts = pair.Split('=', 2);
					form[WebUtility.UrlDecode(parts[0])] = Encoding.UTF8.GetBytes(parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : string.Empty);
				}
				return form;
			}
			byte[] marker = Encoding.ASCII.GetBytes("--" + boundary.Groups[1].Value);
			byte[] blank = Encoding.ASCII.GetBytes("\r\n\r\n");
			int at = Find(marker, 0);
			while (at >= 0)
			{
				int start = at + marker.Length;
				int headersEnd = Find(blank, start);
				int next = headersEnd < 0 ? -1 : Find(marker, headersEnd + blank.Length);
				if (next < 0)
				{
					break;
				}
				string headers = Encoding.UTF8.GetString(Body, start, headersEnd - start);
				Match name = Regex.Match(headers, "\\bname=\"([^\"]*)\"");
				int from = headersEnd + blank.Length;
				int to = Math.Max(from, next - 2);
				if (name.Success)
				{
					form[name.Groups[1].Value] = Body.AsSpan(from, to - from).ToArray();
				}
				at = next;
			}
			return form;
		}

		int Find(byte[] what, int from)
		{
			int at = Body.AsSpan(from).IndexOf(what);
			return at < 0 ? -1 : from + at;
		}
	}

	public sealed class Reply
	{
		public int Status;
		public string Type;
		public byte[] Body;

		public static Reply Json(int status, JToken json)
		{
			return new Reply { Status = status, Type = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(json.ToString(Formatting.None)) };
		}

		public static Reply Ok(JToken json)
		{
			return Json(200, json);
		}

		public static Reply Error(int status, string message)
		{
			return Json(status, new JObject { ["code"] = status, ["error"] = message });
		}
	}

	public static class Jsons
	{
		public static JObject Parse(string text)
		{
			using (JsonTextReader reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
			{
				return JObject.Load(reader);
			}
		}

		// A field looked up by name whatever the case and underscores: "totalSpend", "TotalSpend" and "total_spend" match.
		public static JToken Field(JToken json, string name)
		{
			JObject obj = json as JObject;
			if (obj == null)
			{
				return null;
			}
			string key = Key(name);
			foreach (JProperty property in obj.Properties())
			{
				if (Key(property.Name) == key)
				{
					return property.Value;
				}
			}
			return null;
		}

		public static string Text(JToken json, string name)
		{
			JValue value = Field(json, name) as JValue;
			return value == null || value.Value == null ? null : Convert.ToString(value.Value, CultureInfo.InvariantCulture);
		}

		// Copies the named fields (camelCase names) from a request into a reply or record; a missing one is null.
		public static JObject Copy(JToken from, JObject into, params string[] names)
		{
			foreach (string name in names)
			{
				JToken value = Field(from, name);
				into[name] = value != null ? value.DeepClone() : JValue.CreateNull();
			}
			return into;
		}

		public static string NewId()
		{
			return Guid.NewGuid().ToString("N").Substring(0, 10);
		}

		public static string Now()
		{
			return DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
		}

		static string Key(string name)
		{
			return name.Replace("_", string.Empty).ToLowerInvariant();
		}
	}

	public sealed class Files
	{
		readonly string root;
		readonly Dictionary<string, byte[]> blobs = new Dictionary<string, byte[]>();

		public Files(string root)
		{
			this.root = root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
		}

		public string Find(params string[] path)
		{
			foreach (string part in path)
			{
				if (part.Length == 0 || part == "." || part == ".." || part.IndexOfAny(new[] { '/', '\\' }) >= 0)
				{
					return null;
				}
			}
			string full = Path.GetFullPath(Path.Combine(root, Path.Combine(path)));
			return full.StartsWith(root, StringComparison.Ordinal) && File.Exists(full) ? full : null;
		}

		public JObject ReadJson(params string[] path)
		{
			string full = Find(path);
			return full == null ? null : Jsons.Parse(File.ReadAllText(full));
		}

		public Reply Get(Call call)
		{
			string full = call.Path.Length > 0 ? Find(call.Path) : null;
			if (full == null)
			{
				return Reply.Error(404, "not found: " + call.Method + " /" + string.Join("/", call.Path));
			}
			string type;
			switch (Path.GetExtension(full).ToLowerInvariant())
			{
				case ".txt": type = "text/plain; charset=utf-8"; break;
				case ".json": type = "application/json; charset=utf-8"; break;
				case ".png": type = "image/png"; break;
				case ".jpg": case ".jpeg": type = "image/jpeg"; break;
				default: type = "application/octet-stream"; break;
			}
			return new Reply { Status = 200, Type = type, Body = File.ReadAllBytes(full) };
		}

		// UserManager.PublishBlob: a form with "key" and "file", posted to http://publicblobs.example (path "/").
		public Reply PostBlob(Call call)
		{
			Dictionary<string, byte[]> form = call.Form();
			byte[] key, file;
			if (!form.TryGetValue("key", out key) || key.Length == 0)
			{
				return Reply.Error(400, "form field \"key\" missing");
			}
			string name = Encoding.UTF8.GetString(key);
			blobs[name] = form.TryGetValue("file", out file) ? file : new byte[0];
			return Reply.Ok(new JObject { ["key"] = name, ["size"] = blobs[name].Length });
		}
	}
}
