// The start's building kit: objects with components, texts, buttons, prefabs, and Fill, which does what Unity's
// deserialization and the editor's wiring would have done for a component: every serialized field left null gets
// its default (empty string, list, array, a new [Serializable] object) and every field of an engine or game
// object type gets a child object named after the field (a prefab asset when the field names a prefab).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	const int MaxDepth = 3;
	static readonly List<GameObject> s_Roots = new List<GameObject>();
	static tk2dSpriteCollectionData s_Art;

	// Types one scene holds once: a field of such a type is wired to the existing one, never given a new child.
	static readonly string[] Shared = { "UILogic", "PersistedLogicManager", "GameLogic", "SimpleMachineRoot", "LobbyOrthoLogic", "SlotsAudioManager", "UnityRunner" };

	// Components that the code looks up on a GameObject field's object (Class.Field: Components, separated by spaces).
	static readonly Dictionary<string, string> Needs = new Dictionary<string, string>
	{
		{ "UILogic.ModalBG", "tk2dSprite tk2dUIItem" }, { "UILogic.ModalPrefab", "tk2dSprite" }, { "UILogic.CoinDropEmitter", "UnityEngine.ParticleSystem" },
		{ "UILogic.FreeSpinSummaryDialog", "tk2dTextMesh" }, { "VIPPurchaseDialog.CardContainer", "tk2dUIItem" },
		{ "LobbyCarousel.InitialBanner", "UnityEngine.BoxCollider" }, { "AutoPaylineElement.LayoutRoot", "UnityEngine.MeshFilter" },
		{ "RacingFeatureView.GoalProgressIcon", "tk2dSprite" }, { "RacingFeatureView.InTheLeadToaster", "CreditAmountTarget" },
		{ "ReelView.SymbolPrefab", "SymbolView" }, { "ExpandingWildFeatureView.ReelPrefab", "SymbolAnimation" }, { "SlotMachineView.PaylineRenderer", "Trail" },
	};

	static void Scene(string name, Action build)
	{
		EngineLoop.RegisterScene(name, () =>
		{
			s_Roots.Clear();
			build();
			foreach (GameObject root in s_Roots.ToArray())
			{
				FillAll(root);
			}
			foreach (GameObject root in s_Roots.ToArray())
			{
				root.SetActive(true);
			}
			s_Roots.Clear();
		});
	}

	// A scene root: kept inactive while it is built so that no Awake runs before its fields are wired.
	static GameObject Root(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		s_Roots.Add(go);
		Add(go, components);
		return go;
	}

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		Add(go, components);
		return go;
	}

	static void Add(GameObject go, Type[] components)
	{
		foreach (Type t in components)
		{
			if (t != null && go.GetComponent(t) == null)
			{
				Component c = go.AddComponent(t);
				Dress(c);
			}
		}
	}

	static T Part<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name, typeof(T)).GetComponent<T>();
	}

	static tk2dTextMesh Text(GameObject parent, string name, string text = "")
	{
		tk2dTextMesh t = Part<tk2dTextMesh>(parent, name);
		t.text = text;
		return t;
	}

	static tk2dUIItem Button(GameObject parent, string name)
	{
		GameObject go = Child(parent, name, typeof(tk2dUIItem), typeof(tk2dSlicedSprite));
		return go.GetComponent<tk2dUIItem>();
	}

	// A prefab: built as an asset (in no scene, no Awake), to be registered or handed to a field.
	static GameObject Prefab(string name, Action<GameObject> build, params Type[] components)
	{
		return EngineLoop.BuildAsset(() =>
		{
			GameObject go = new GameObject(name);
			Add(go, components);
			if (build != null)
			{
				build(go);
			}
			return go;
		});
	}

	static void Resource(string path, Action<GameObject> build, params Type[] components)
	{
		EngineLoop.RegisterResource(path, EngineLoop.BuildAsset(() =>
		{
			GameObject go = Prefab(path.Substring(path.LastIndexOf('/') + 1), build, components);
			FillAll(go);
			return go;
		}));
	}

	static Type Game(string name)
	{
		return string.IsNullOrEmpty(name) ? null : typeof(LoadingBar).Assembly.GetType(name);
	}

	// The placeholder art: one collection for every sprite, holding a blank sprite of each name asked for.
	static tk2dSpriteCollectionData Art(params string[] names)
	{
		if (s_Art == null)
		{
			s_Art = EngineLoop.BuildAsset(() => new GameObject("PlaceholderArt").AddComponent<tk2dSpriteCollectionData>());
		}
		List<tk2dSpriteDefinition> defs = s_Art.spriteDefinitions.ToList();
		foreach (string n in names.Prepend("blank"))
		{
			if (n != null && !defs.Any(d => d.name == n))
			{
				defs.Add(new tk2dSpriteDefinition { name = n });
			}
		}
		s_Art.spriteDefinitions = defs.ToArray();
		return s_Art;
	}

	// What the editor gives a fresh component: sprites and texts their mesh renderer, sprites their art, toggles their item.
	static void Dress(Component c)
	{
		if (c is tk2dBaseSprite || c is tk2dTextMesh)
		{
			Add(c.gameObject, new[] { typeof(MeshFilter), typeof(MeshRenderer) });
		}
		if (c is tk2dBaseSprite)
		{
			((tk2dBaseSprite)c).SetSprite(Art(), 0);
		}
		else if (c is tk2dUIToggleButton)
		{
			tk2dUIItem item = c.GetComponent<tk2dUIItem>() ?? c.gameObject.AddComponent<tk2dUIItem>();
			((tk2dUIToggleButton)c).uiItem = item;
		}
		else if (c is AudioSource && ((AudioSource)c).clip == null)
		{
			((AudioSource)c).clip = Clip(c.name);
		}
	}

	static AudioClip Clip(string name)
	{
		return AudioClip.Create(name, 4410, 1, 44100, false);
	}

	static void FillAll(GameObject go)
	{
		foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
		{
			Fill(mb, 0);
		}
	}

	static void Fill(Component c, int depth)
	{
		if (c == null || c.GetType().Assembly != typeof(LoadingBar).Assembly)
		{
			return;
		}
		FillFields(c, c.gameObject, depth);
	}

	static IEnumerable<FieldInfo> Serialized(Type type)
	{
		for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.Name.Contains("<"))
				{
					yield return f;
				}
			}
		}
	}

	static void FillFields(object target, GameObject owner, int depth)
	{
		foreach (FieldInfo f in Serialized(target.GetType()))
		{
			if (f.GetValue(target) != null)
			{
				continue;
			}
			string need;
			Needs.TryGetValue(f.DeclaringType.Name + "." + f.Name, out need);
			object value = Default(f.FieldType, f.Name, owner, depth);
			if (need != null && value is GameObject)
			{
				Add((GameObject)value, need.Split(' ').Select(n => Game(n) ?? typeof(tk2dSprite).Assembly.GetType(n)).ToArray());
			}
			if (value != null)
			{
				f.SetValue(target, value);
			}
		}
	}

	static object Default(Type type, string name, GameObject owner, int depth)
	{
		if (type == typeof(string))
		{
			return "";
		}
		if (type.IsArray)
		{
			return Array.CreateInstance(type.GetElementType(), 0);
		}
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
		{
			return Activator.CreateInstance(type);
		}
		if (type == typeof(AudioClip))
		{
			return Clip(name);
		}
		if (type == typeof(tk2dSpriteCollectionData))
		{
			return Art();
		}
		bool prefab = name.Contains("Prefab");
		if (name.Contains("Override") || depth >= MaxDepth)
		{
			return null;
		}
		if (type == typeof(GameObject))
		{
			return prefab ? Prefab(name, null) : Child(owner, name);
		}
		if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Component) && type != typeof(MonoBehaviour) && type != typeof(Behaviour))
		{
			if (Shared.Contains(type.Name))
			{
				Component existing = s_Roots.Select(r => r.GetComponentInChildren(type, true)).FirstOrDefault(x => x != null) ?? (Component)UnityEngine.Object.FindObjectOfType(type);
				if (existing != null)
				{
					return existing;
				}
			}
			if (prefab)
			{
				return EngineLoop.BuildAsset(() =>
				{
					Component p = Prefab(name, null, type).GetComponent(type);
					Fill(p, depth + 1);
					return p;
				});
			}
			Component made = Child(owner, name, type).GetComponent(type);
			Fill(made, depth + 1);
			return made;
		}
		if (!typeof(UnityEngine.Object).IsAssignableFrom(type) && type.IsClass && type.IsSerializable && type.Namespace?.StartsWith("System") != true && type.GetConstructor(Type.EmptyTypes) != null)
		{
			object plain = Activator.CreateInstance(type);
			FillFields(plain, owner, depth + 1);
			return plain;
		}
		return null;
	}
}
