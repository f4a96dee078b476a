// The start: plays the engine's part and nothing more. It starts the server stand-in when none answers, registers a
// builder for each scene and prefab the game loads (Scenes.cs), loads the first scene, runs the frame loop and reads
// commands from standard input, one a line: click NAME, key KEYCODE, type NAME TEXT, hold NAME SECONDS, push TEXT,
// tap X Y, wait SECONDS, screen, quit.
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Start();
		string line;
		while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
		{
			Run(line);
		}
		End();
		// The game's own threads (time, jobs, the server stand-in) end with the player.
		Environment.Exit(0);
		return 0;
	}

	// One command line, as the player types it.
	public static void Run(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 2);
		string arg = words.Length > 1 ? words[1].Trim() : "";
		string[] args = arg.Split(new[] { ' ' }, 2);
		switch (words[0])
		{
			case "": break;
			case "wait": EngineLoop.RunFor(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
			case "click": Click(arg); break;
			case "key": Key(arg); break;
			case "type": Type(args[0], args.Length > 1 ? args[1] : ""); break;
			case "hold": Hold(args[0], float.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture)); break;
			case "tap": Tap(arg); break;
			case "push": GameObject.Find(DynamicParseInitializeBehaviour.PARSE_OBJECT_NAME).SendMessage("OnPushNotificationReceived", arg); EngineLoop.Step(); break;
			case "screen": Console.Write(Screen()); break;
			case "quit": Application.Quit(); break;
			default: Console.WriteLine("unknown command: " + words[0]); break;
		}
	}

	// The game ends as on the device: its quit handling runs (the session's end saves the player), and the process lives
	// on until LocalFilePersistence's thread has written that save.
	public static void End()
	{
		Application.Quit();
		int pending = 0;
		if (UserManager.Instance.User != null)
		{
			foreach (LocalFilePersistence local in UserManager.Persistence.OfType<LocalFilePersistence>())
			{
				pending++;
				local.SaveUser(UserManager.Instance.User, () => pending--);
			}
		}
		for (int i = 0; i < 1000 && pending > 0; i++)
		{
			EngineLoop.Step();
			Thread.Sleep(10);
		}
	}

	// Starts the game as the player's device would: the server stand-in, the scene builders, the first scene.
	public static void Start()
	{
		string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		if (string.IsNullOrEmpty(url))
		{
			url = "http://127.0.0.1:5080";
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
		}
		StartServerIfNeeded(new Uri(url));
		Scenes.Register();
		UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.First);
		EngineLoop.Step();
	}

	// A key the device presses (the back key: Escape), seen by the next frame.
	public static void Key(string name)
	{
		Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), name));
		EngineLoop.Step();
	}

	public static void Click(string name)
	{
		tk2dUIItem item = UnityEngine.Object.FindObjectsOfType<tk2dUIItem>().FirstOrDefault(i => i.gameObject.name == name && i.gameObject.activeInHierarchy);
		// A button that the GUI (OnGUI) drew in the last frame, when no tk2d item has the name: it answers in the next frame,
		// and what it opens draws in the one after.
		if (item == null && GUI.Drawn.Contains("Button: " + name))
		{
			GUI.Click(name);
			EngineLoop.Step();
			EngineLoop.Step();
			return;
		}
		if (item == null)
		{
			Console.WriteLine("nothing to click named " + name);
			return;
		}
		try
		{
			item.SimulateClick();
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		EngineLoop.Step();
	}

	// Presses the button of that name, holds it for the game seconds, and lets it go over it.
	public static void Hold(string name, float seconds)
	{
		tk2dUIItem item = Find<tk2dUIItem>(name);
		if (item == null)
		{
			return;
		}
		try
		{
			item.SimulateDown();
			EngineLoop.RunFor(seconds);
			item.SimulateUp();
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		EngineLoop.Step();
	}

	// Types the text into the text input of that name, as the device's keyboard does.
	public static void Type(string name, string text)
	{
		tk2dUITextInput input = Find<tk2dUITextInput>(name);
		if (input != null)
		{
			input.Text = text;
			EngineLoop.Step();
		}
	}

	static T Find<T>(string name) where T : Component
	{
		T found = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.name == name && c.gameObject.activeInHierarchy);
		if (found == null)
		{
			Console.WriteLine("no " + typeof(T).Name + " named " + name);
		}
		return found;
	}

	// A tap on the screen point "X Y" (pixels from the bottom left): pressed in the next frame, released in the one after.
	public static void Tap(string point)
	{
		float[] xy = point.Split(' ').Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
		Input.Click(new Vector2(xy[0], xy[1]));
		EngineLoop.Step();
		EngineLoop.Step();
	}

	// "The screen": the active objects' names, indented under their parents, with the texts they show.
	public static string Screen()
	{
		StringBuilder sb = new StringBuilder();
		foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null))
		{
			Print(sb, root.transform, 0);
		}
		// What the GUI (OnGUI) drew in the last frame.
		foreach (string drawn in GUI.Drawn)
		{
			sb.Append("GUI ").Append(drawn.Replace("\n", " ")).Append('\n');
		}
		return sb.ToString();
	}

	static void Print(StringBuilder sb, Transform t, int depth)
	{
		if (!t.gameObject.activeSelf)
		{
			return;
		}
		tk2dTextMesh text = t.GetComponent<tk2dTextMesh>();
		sb.Append(' ', depth * 2).Append(t.name);
		if (text != null && !string.IsNullOrEmpty(text.text))
		{
			sb.Append(": ").Append(text.text.Replace("\n", " "));
		}
		sb.Append('\n');
		for (int i = 0; i < t.childCount; i++)
		{
			Print(sb, t.GetChild(i), depth + 1);
		}
	}

	static void StartServerIfNeeded(Uri url)
	{
		if (Listening(url))
		{
			return;
		}
		Thread server = new Thread(() => GameServer.Program.Main(new[] { url.Port.ToString() })) { IsBackground = true };
		server.Start();
		// The server is up when it takes a connection: at most ten seconds on a slow machine.
		for (int i = 0; i < 100 && !Listening(url); i++)
		{
			Thread.Sleep(100);
		}
	}

	static bool Listening(Uri url)
	{
		try
		{
			using (TcpClient client = new TcpClient())
			{
				client.Connect(url.Host, url.Port);
				return true;
			}
		}
		catch (SocketException)
		{
			return false;
		}
	}
}
