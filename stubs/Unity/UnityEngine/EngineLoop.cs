// Stand-in for UnityEngine: EngineLoop, the host-facing driver of the stand-in engine (frames, scenes, registered assets).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		/// <summary>
		/// Every Step advances time by this fixed amount (times Time.timeScale), unlike Unity,
		/// whose frame time is measured from the real clock.
		/// </summary>
		public const float FixedStep = 1f / 30f;

		sealed class InvokeEntry
		{
			public MonoBehaviour Owner;
			public string Method;
			public double Due;
			public float Repeat;
			public bool Cancelled;
		}

		sealed class SceneLoad
		{
			public string Name;
			public LoadSceneMode Mode;
			public AsyncOperation Operation;
		}

		internal static double s_Time;
		static double s_UnscaledTime;
		static double s_FixedTime;
		static int s_CreatingAssets;
		static bool s_Dirty;
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
		static readonly List<SceneLoad> s_SceneLoads = new List<SceneLoad>();
		static readonly List<string> s_SceneNames = new List<string>();
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> s_Resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, AssetBundle> s_Bundles = new Dictionary<string, AssetBundle>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, MethodInfo[]> s_Methods = new Dictionary<string, MethodInfo[]>();
		static readonly Queue<Action> s_MainThread = new Queue<Action>();

		public static bool QuitRequested { get; internal set; }

		public static void Step()
		{
			float scale = Time.timeScale;
			double dt = FixedStep * scale;
			s_Time += dt;
			s_UnscaledTime += FixedStep;
			Time.s_FrameCount++;
			Time.s_DeltaTime = (float)dt;
			Time.s_Time = (float)s_Time;
			Time.s_UnscaledTime = (float)s_UnscaledTime;

			Networking.WebTransport.WaitInFlight(10000);
			RunPosted();
			ProcessSceneLoads();

			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_OnEnableCalled && !mb.m_Started && !mb.m_Destroyed)
				{
					mb.m_Started = true;
					IEnumerator routine = Call(mb, "Start", null) as IEnumerator;
					if (routine != null && !mb.m_Destroyed) StartCoroutine(mb, routine, "Start");
				}
			}

			float fdt = Time.fixedDeltaTime;
			// Fixed steps run until fixed time catches up with frame time, with no cap such as
			// Unity's Time.maximumDeltaTime.
			while (s_FixedTime + fdt <= s_Time + 1E-06)
			{
				s_FixedTime += fdt;
				Time.s_FixedTime = (float)s_FixedTime;
				Time.s_InFixedStep = true;
				try
				{
					CallAll("FixedUpdate");
				}
				finally
				{
					Time.s_InFixedStep = false;
				}
				RunCoroutines(Coroutine.Wait.Fixed);
			}

			CallAll("Update");
			RunInvokes();
			RunCoroutines(Coroutine.Wait.NextFrame);
			CallAll("LateUpdate");
			GUI.BeginFrame();
			// OnGUI runs once per frame here; Unity calls it once per GUI event, at least for
			// layout and repaint.
			CallAll("OnGUI");
			RunCoroutines(Coroutine.Wait.EndOfFrame);
			RunDestroys();
			Compact();
		}

		public static void RunFor(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FixedStep - 1E-04);
			for (int i = 0; i < frames; i++) Step();
		}

		public static void RegisterScene(string name, Action build)
		{
			if (!s_Scenes.ContainsKey(name)) s_SceneNames.Add(name);
			s_Scenes[name] = build;
		}

		/// <summary>
		/// The path is stored both with and without its extension, so a load finds it either way;
		/// Unity's Resources.Load expects the path without extension.
		/// </summary>
		public static void RegisterResource(string path, Object asset)
		{
			MakeAsset(asset);
			path = NormalizePath(path);
			s_Resources[path] = asset;
			string bare = StripExtension(path);
			if (bare != path && !s_Resources.ContainsKey(bare)) s_Resources[bare] = asset;
		}

		public static void RegisterAssetBundle(string nameOrUrl, AssetBundle bundle)
		{
			s_Bundles[nameOrUrl] = bundle;
		}

		public static T BuildAsset<T>(Func<T> build)
		{
			s_CreatingAssets++;
			try
			{
				return build();
			}
			finally
			{
				s_CreatingAssets--;
			}
		}

		public static void Reset()
		{
			// What an OnDestroy makes (a new UnityRunner) goes too: nothing of this run lives on into the next.
			for (int count = -1; count != s_Objects.Count; )
			{
				count = s_Objects.Count;
				foreach (GameObject go in s_Objects.ToArray())
				{
					if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyGameObject(go);
				}
			}
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_Destroys.Clear();
			s_SceneLoads.Clear();
			s_SceneNames.Clear();
			s_Scenes.Clear();
			s_Resources.Clear();
			s_Bundles.Clear();
			lock (s_MainThread) s_MainThread.Clear();
			s_Time = s_UnscaledTime = s_FixedTime = 0;
			s_CreatingAssets = 0;
			Time.Reset();
			Input.Reset();
			SceneManager.s_ActiveScene = new Scene();
			PlayerPrefs.Unload();
			Caching.s_Cached.Clear();
			Application.s_PersistentDataPath = null;
			QuitRequested = false;
		}

		internal static bool CreatingAssets { get { return s_CreatingAssets > 0; } }

		internal static void Post(Action action)
		{
			lock (s_MainThread) s_MainThread.Enqueue(action);
		}

		static void RunPosted()
		{
			while (true)
			{
				Action a;
				lock (s_MainThread)
				{
					if (s_MainThread.Count == 0) return;
					a = s_MainThread.Dequeue();
				}
				try
				{
					a();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		// Scene membership and life cycle

		internal static void Adopt(List<GameObject> created, bool asset)
		{
			foreach (GameObject go in created)
			{
				go.m_IsAsset = asset;
				go.m_InScene = !asset;
				if (asset) continue;
				s_Objects.Add(go);
				foreach (Component c in go.m_Components)
				{
					if (c is MonoBehaviour) s_Behaviours.Add((MonoBehaviour)c);
				}
			}
			if (!asset && created.Count > 0) Refresh(created[0]);
		}

		internal static void Attach(Component c)
		{
			GameObject go = c.m_GameObject;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || !go.m_InScene) return;
			s_Behaviours.Add(mb);
			if (go.m_Active) Activate(mb);
		}

		internal static void MakeAsset(Object asset)
		{
			GameObject go = asset as GameObject;
			if ((object)go == null && asset is Component) go = ((Component)asset).m_GameObject;
			if ((object)go == null || go.m_IsAsset) return;
			go.m_Transform.AttachTo(null);
			MarkAsset(go);
			s_Dirty = true;
		}

		static void MarkAsset(GameObject go)
		{
			go.m_IsAsset = true;
			go.m_InScene = false;
			go.m_Active = false;
			foreach (Component c in go.m_Components)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) continue;
				StopCoroutines(mb, x => true);
				CancelInvoke(mb, null);
			}
			foreach (Transform child in go.m_Transform.m_Children) MarkAsset(child.m_GameObject);
		}

		internal static void Refresh(GameObject go)
		{
			bool now = go.activeInHierarchy;
			if (now == go.m_Active) return;
			go.m_Active = now;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				if (go.m_Active != now) return;
				if (now)
				{
					Activate(mb);
				}
				else
				{
					Deactivate(mb);
				}
			}
			if (go.m_Active != now) return;
			foreach (Transform child in go.m_Transform.m_Children.ToArray()) Refresh(child.m_GameObject);
		}

		static void Activate(MonoBehaviour mb)
		{
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Call(mb, "Awake", null);
			}
			if (mb.m_Enabled && !mb.m_OnEnableCalled && !mb.m_Destroyed && mb.m_GameObject.m_Active)
			{
				mb.m_OnEnableCalled = true;
				Call(mb, "OnEnable", null);
			}
		}

		static void Deactivate(MonoBehaviour mb)
		{
			if (mb.m_OnEnableCalled)
			{
				mb.m_OnEnableCalled = false;
				Call(mb, "OnDisable", null);
			}
			StopCoroutines(mb, x => true);
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (!mb.m_GameObject.m_Active || !mb.m_Awoken) return;
			if (mb.m_Enabled && !mb.m_OnEnableCalled)
			{
				mb.m_OnEnableCalled = true;
				Call(mb, "OnEnable", null);
			}
			else if (!mb.m_Enabled && mb.m_OnEnableCalled)
			{
				mb.m_OnEnableCalled = false;
				Call(mb, "OnDisable", null);
			}
		}

		static void CallAll(string method)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_OnEnableCalled && mb.m_Started && !mb.m_Destroyed) Call(mb, method, null);
			}
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (!go.m_Destroyed && go.m_InScene) yield return go;
			}
		}

		internal static IEnumerable<Object> FindObjects(Type type, bool first)
		{
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.m_Components.ToArray())
				{
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
				}
			}
		}

		// Destruction

		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_Destroys.Add(new KeyValuePair<Object, double>(obj, s_Time + t));
		}

		static void RunDestroys()
		{
			if (s_Destroys.Count == 0) return;
			List<KeyValuePair<Object, double>> due = new List<KeyValuePair<Object, double>>();
			for (int i = s_Destroys.Count - 1; i >= 0; i--)
			{
				if (s_Time + 1E-05 >= s_Destroys[i].Value)
				{
					due.Add(s_Destroys[i]);
					s_Destroys.RemoveAt(i);
				}
			}
			for (int i = due.Count - 1; i >= 0; i--) DestroyNow(due[i].Key);
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.m_Destroyed) return;
			if (obj is GameObject)
			{
				DestroyGameObject((GameObject)obj);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (obj is Component)
			{
				DestroyComponent((Component)obj);
			}
			else
			{
				obj.m_Destroyed = true;
			}
		}

		static void DestroyGameObject(GameObject go)
		{
			MarkDestroying(go);
			Refresh(go);
			CallDestroy(go);
			go.m_Transform.AttachTo(null);
			s_Dirty = true;
		}

		static void MarkDestroying(GameObject go)
		{
			go.m_Destroying = true;
			foreach (Transform child in go.m_Transform.m_Children) MarkDestroying(child.m_GameObject);
		}

		static void CallDestroy(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_Destroyed)
				{
					StopCoroutines(mb, x => true);
					CancelInvoke(mb, null);
					if (mb.m_Awoken && go.m_InScene) Call(mb, "OnDestroy", null);
				}
				c.m_Destroyed = true;
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray()) CallDestroy(child.m_GameObject);
			go.m_Destroyed = true;
			go.m_InScene = false;
			go.m_Active = false;
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.m_OnEnableCalled)
				{
					mb.m_OnEnableCalled = false;
					Call(mb, "OnDisable", null);
				}
				StopCoroutines(mb, x => true);
				CancelInvoke(mb, null);
				if (mb.m_Awoken && c.m_GameObject.m_InScene) Call(mb, "OnDestroy", null);
			}
			c.m_Destroyed = true;
			c.m_GameObject.m_Components.Remove(c);
			s_Dirty = true;
		}

		static void Compact()
		{
			s_Coroutines.RemoveAll(c => c.m_Done);
			s_Invokes.RemoveAll(i => i.Cancelled);
			if (!s_Dirty) return;
			s_Dirty = false;
			s_Objects.RemoveAll(go => go.m_Destroyed || !go.m_InScene);
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed || !mb.m_GameObject.m_InScene);
		}

		// Messages

		static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.AssemblyQualifiedName + ":" + name;
			lock (s_Methods)
			{
				MethodInfo[] found;
				if (s_Methods.TryGetValue(key, out found)) return found;
				found = new MethodInfo[2];
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name != name || m.IsGenericMethodDefinition) continue;
						int n = m.GetParameters().Length;
						if (n < 2 && found[n] == null) found[n] = m;
					}
				}
				s_Methods[key] = found;
				return found;
			}
		}

		static object Call(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = Methods(mb.GetType(), name)[0];
			if (m == null) return null;
			return Invoke(mb, m, null);
		}

		static object Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}

		internal static bool CallMessage(Component c, string name, object value)
		{
			MethodInfo[] m = Methods(c.GetType(), name);
			if (m[1] != null && (value != null ? m[1].GetParameters()[0].ParameterType.IsInstanceOfType(value) : m[0] == null))
			{
				Type p = m[1].GetParameters()[0].ParameterType;
				Invoke(c, m[1], new object[] { value ?? (p.IsValueType ? Activator.CreateInstance(p) : null) });
				return true;
			}
			if (m[0] != null)
			{
				Invoke(c, m[0], null);
				return true;
			}
			return false;
		}

		internal static object CallMethod(MonoBehaviour mb, string name, object value)
		{
			MethodInfo[] m = Methods(mb.GetType(), name);
			if (m[1] != null && (value != null || m[0] == null)) return Invoke(mb, m[1], new object[] { value });
			if (m[0] != null) return Invoke(mb, m[0], null);
			Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
			return null;
		}

		internal static void Broadcast(string name, object value)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Destroyed && mb.m_GameObject.m_Active) CallMessage(mb, name, value);
			}
		}

		// Coroutines and invokes

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine, methodName);
			s_Coroutines.Add(c);
			c.Advance();
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_Coroutines)
			{
				if (c.m_Owner == (object)owner && !c.m_Done && match(c)) c.Stop();
			}
		}

		static void RunCoroutines(Coroutine.Wait phase)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.IsReady(phase)) c.Advance();
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = s_Time + time, Repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry i in s_Invokes)
			{
				if (i.Owner == (object)owner && (method == null || i.Method == method)) i.Cancelled = true;
			}
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry i in s_Invokes)
			{
				if (!i.Cancelled && i.Owner == (object)owner && (method == null || i.Method == method)) return true;
			}
			return false;
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry i in s_Invokes.ToArray())
			{
				if (i.Cancelled || s_Time + 1E-05 < i.Due) continue;
				if (i.Owner.m_Destroyed)
				{
					i.Cancelled = true;
					continue;
				}
				if (i.Repeat > 0f)
				{
					i.Due += i.Repeat;
				}
				else
				{
					i.Cancelled = true;
				}
				CallMethod(i.Owner, i.Method, null);
			}
		}

		// Scenes

		internal static int SceneIndex(string name) { return s_SceneNames.FindIndex(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)); }

		internal static string SceneName(int index) { return index >= 0 && index < s_SceneNames.Count ? s_SceneNames[index] : null; }

		internal static AsyncOperation QueueScene(string name, LoadSceneMode mode)
		{
			if (name == null || !s_Scenes.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			SceneLoad load = new SceneLoad { Name = name, Mode = mode, Operation = new AsyncOperation() };
			s_SceneLoads.Add(load);
			return load.Operation;
		}

		static void ProcessSceneLoads()
		{
			foreach (SceneLoad load in s_SceneLoads.ToArray())
			{
				if (!load.Operation.allowSceneActivation)
				{
					load.Operation.SetProgress(0.9f);
					continue;
				}
				s_SceneLoads.Remove(load);
				if (load.Mode == LoadSceneMode.Single)
				{
					foreach (GameObject go in s_Objects.ToArray())
					{
						if (!go.m_Destroyed && go.m_InScene && go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad) DestroyGameObject(go);
					}
					Time.s_LevelLoadTime = (float)s_Time;
				}
				int index = SceneIndex(load.Name);
				Scene scene = new Scene(index, s_SceneNames[index]);
				if (load.Mode == LoadSceneMode.Single) SceneManager.s_ActiveScene = scene;
				try
				{
					Action build = s_Scenes[load.Name];
					if (build != null) build();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				load.Operation.SetDone();
				SceneManager.RaiseLoaded(scene, load.Mode);
			}
		}

		// Registered assets

		static string NormalizePath(string path) { return path.Replace('\\', '/').Trim().Trim('/'); }

		static string StripExtension(string path)
		{
			int slash = path.LastIndexOf('/'), dot = path.LastIndexOf('.');
			return dot > slash + 1 ? path.Substring(0, dot) : path;
		}

		internal static Object LoadResource(string path, Type type)
		{
			if (path == null) return null;
			Object obj;
			if (!s_Resources.TryGetValue(NormalizePath(path), out obj) || obj == null) return null;
			if (type == null || type.IsInstanceOfType(obj)) return obj;
			if (obj is GameObject && typeof(Component).IsAssignableFrom(type)) return ((GameObject)obj).GetComponent(type);
			return null;
		}

		internal static List<Object> LoadResources(string folder, Type type)
		{
			string prefix = NormalizePath(folder);
			List<Object> list = new List<Object>();
			foreach (KeyValuePair<string, Object> pair in s_Resources)
			{
				string dir = pair.Key.LastIndexOf('/') < 0 ? "" : pair.Key.Substring(0, pair.Key.LastIndexOf('/'));
				if (!dir.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) || list.Contains(pair.Value)) continue;
				if (type == null || type.IsInstanceOfType(pair.Value)) list.Add(pair.Value);
			}
			return list;
		}

		internal static AssetBundle FindAssetBundle(string nameOrUrl)
		{
			if (nameOrUrl == null) return null;
			AssetBundle bundle;
			if (s_Bundles.TryGetValue(nameOrUrl, out bundle)) return bundle;
			string file = LastSegment(nameOrUrl);
			foreach (KeyValuePair<string, AssetBundle> pair in s_Bundles)
			{
				if (string.Equals(LastSegment(pair.Key), file, StringComparison.OrdinalIgnoreCase)) return pair.Value;
			}
			return null;
		}

		static string LastSegment(string url)
		{
			int q = url.IndexOfAny(new[] { '?', '#' });
			if (q >= 0) url = url.Substring(0, q);
			url = url.Replace('\\', '/').TrimEnd('/');
			return url.Substring(url.LastIndexOf('/') + 1);
		}

		internal static void Quit()
		{
			if (QuitRequested) return;
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Destroyed) Call(mb, "OnApplicationQuit", null);
			}
			QuitRequested = true;
		}
	}
}
