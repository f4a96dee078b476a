// The machine features' builders: each feature machine (its config in src/Resources) is the host's machine made a generic
// machine (GenericMachineRoot and GenericMachine, as the feature machines' prefabs are), with the feature setup scripts
// and feature views and the prefabs, transitions and sounds that they look up on the root.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Each name is registered as a machine, an asset bundle and a scene. CollapsingGems is built
	/// by CollapsingMachine and every other name by FeatureMachine.
	/// </summary>
	static readonly string[] FeatureMachines =
	{
		"ExpandingWilds", "StickyWilds", "LockedReels", "BreakingChains", "RandomWildMultiplier", "MultiScatterJackpot",
		"WildBurst", "SymbolCallOut", "SuperSymbols", "MysteryReveal", "HypeAndAnticipation", "HourlyBonus", "CollapsingGems",
	};

	/// <summary>
	/// Makes sure the sceneLoaded handler is added only once. Without it, each further
	/// RegisterFeatures call would add another handler, and every Slot load would run FeatureScenes
	/// once per handler.
	/// </summary>
	static bool s_FeatureScenesHooked;

	static partial void RegisterFeatures()
	{
		Art("wild", "lock", "coin", "mystery", "scatter", "superstack", "seven", "bell", "cherry", "bar", "token", "blank", "seven_1", "bell_1", "cherry_1", "token_1");
		foreach (string name in FeatureMachines)
		{
			s_Machines.Add(name);
			// The bundle holds "<name>Machine" and "<name>Small", the latter with a tk2dSprite.
			EngineLoop.RegisterAssetBundle(name, new AssetBundle(name, Prefab(name + "Machine", null), Prefab(name + "Small", null, typeof(tk2dSprite))));
		}
		FeatureScenes();
		// The watermark event's machine UI (a reward per result of the event's config) and its win celebrations (one per result's asset).
		Art("number_3", "number_5");
		// Range(1, 2) yields 1 and 2, so the containers are WatermarkReward1 and WatermarkReward2,
		// in that order.
		Resource("BonusFeatureEvents/Watermark/WatermarkBonusEventUI", go => go.GetComponent<WatermarkFeatureUI>().WatermarkContainers = Enumerable.Range(1, 2).Select(i => Part<WatermarkContainer>(go, "WatermarkReward" + i)).ToList(), typeof(WatermarkFeatureUI));
		foreach (string asset in new[] { "Small", "Big" })
		{
			Resource("BonusFeatureEvents/Watermark/WatermarkWinCelebration_" + asset, null, typeof(CreditAmountTarget));
		}
		// The machines' loader scene may register every machine's scene again: the feature machines keep their own builders.
		if (!s_FeatureScenesHooked)
		{
			s_FeatureScenesHooked = true;
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
			{
				// Only these two scenes register the builders again. Other scene loads leave them
				// as they are.
				if (scene.name == "Slot" || scene.name == "SimpleSlot")
				{
					FeatureScenes();
				}
			};
		}
	}

	static void FeatureScenes()
	{
		foreach (string name in FeatureMachines)
		{
			// The foreach variable is fresh on each pass, so each builder keeps its own name.
			Scene(name, () =>
			{
				if (name == "CollapsingGems")
				{
					CollapsingMachine(name);
				}
				else
				{
					FeatureMachine(name);
				}
			});
		}
	}

	// The machine as the machines' part builds it (its fuller builder when there is one), then made a feature machine.
	static void BaseMachine(string name)
	{
		// Only a non-public static FullMachine that takes exactly one string is found. Any other
		// signature falls back to Machine.
		MethodInfo full = typeof(Scenes).GetMethod("FullMachine", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(string) }, null);
		if (full != null)
		{
			full.Invoke(null, new object[] { name });
		}
		else
		{
			Machine(name);
		}
	}

	static void FeatureMachine(string name)
	{
		BaseMachine(name);
		// First throws if no root carries a SimpleMachineRoot.
		SimpleMachineRoot simple = s_Roots.Select(r => r.GetComponent<SimpleMachineRoot>()).First(r => r != null);
		// HourlyBonus returns before the generic setup, so it gets no GenericMachineRoot, feature
		// list or references.
		if (name == "HourlyBonus")
		{
			// The hourly machine: its own root (bonus sessions, symbol upgrades) and reels whose symbols show their upgrade level.
			HourlyBonusMachineRoot hourly = Upgrade<HourlyBonusMachineRoot>(simple);
			// The reels are copied first because Upgrade rewrites references to each old reel,
			// including entries in lists, while the copy is being read.
			hourly.MainMachineView.Reels = hourly.MainMachineView.Reels.ToList().Select(r => (SimpleReelView)Upgrade<UpgradeableReelView>(r)).ToList();
			return;
		}
		// The root is upgraded before the view. Upgrading the view then rewrites the new root's
		// MainMachineView, which is what Setup's cast to GenericMachine relies on.
		GenericMachineRoot root = Upgrade<GenericMachineRoot>(simple);
		GenericMachine view = Upgrade<GenericMachine>(root.MainMachineView);
		view.ReelContainer = view.gameObject;
		// A fresh list for each build. Setup adds one script per feature to it.
		root.MachineFeatures = new List<GenericFeatureSetupScript>();
		// Components the copied root already had are kept. The lists are created when null so the
		// Add calls below don't throw.
		root.PrefabReferences = root.PrefabReferences ?? Part<PrefabReferences>(root.gameObject, "PrefabReferences");
		root.PrefabReferences.Prefabs = root.PrefabReferences.Prefabs ?? new List<GameObject>();
		root.AudioReferences = root.AudioReferences ?? Part<AudioClipReferences>(root.gameObject, "AudioReferences");
		root.AudioReferences.AudioClips = root.AudioReferences.AudioClips ?? new List<AudioClip>();
		// Holds the setup scripts, one child per script, each named after its type.
		GameObject features = Child(root.gameObject, "Features");
		switch (name)
		{
			case "ExpandingWilds":
				ExpandingWildFeatureSetupScript expanding = Setup<ExpandingWildFeatureSetupScript>(root, features);
				expanding.ReelPrefab = Prefab("ExpandingWildReel", go =>
				{
					SymbolAnimation animation = go.AddComponent<SymbolAnimation>();
					animation._staticGameObject = Child(go, "Static", typeof(tk2dSprite));
					animation._animatedGameObject = Child(go, "Animated", typeof(tk2dSprite));
				});
				expanding.ZoomPrefab = Prefab("ExpandingWildZoom", null, typeof(tk2dSlicedSprite));
				break;
			case "StickyWilds":
				root.PrefabReferences.Prefabs.Add(Prefab("StickyWildReelOverlay", null, typeof(tk2dSprite)));
				root.PrefabReferences.Prefabs.Add(Prefab("StickyWildSymbol", null, typeof(tk2dSprite)));
				Setup<StickyWildSetupScript>(root, features);
				break;
			case "LockedReels":
				// The locked reels' celebrations: the multiplier while they last, and the total they won when they end.
				LockedReelsFeatureView locked = view.gameObject.AddComponent<LockedReelsFeatureView>();
				locked.VFXOnTrigger = Prefab("LockedReelsActive", go => Text(go, "LockedReelsMultiplier"));
				locked.VFXOnWin = Prefab("LockedReelsWin", null);
				locked.VFXOnComplete = Prefab("LockedReelsComplete", go => go.GetComponent<CreditAmountTarget>().TextField = Text(go, "LockedReelsTotal"), typeof(CreditAmountTarget));
				break;
			case "BreakingChains":
				ChainsMachineFeatureView chains = view.gameObject.AddComponent<ChainsMachineFeatureView>();
				// ChainLevel1 to ChainLevel3, in order. SharedViews is an empty array, never null.
				chains.ChainLevelPrefabs = Enumerable.Range(1, 3).Select(i => Prefab("ChainLevel" + i, null, typeof(tk2dSprite))).ToArray();
				chains.SharedViews = new ChainsMachineFeatureView[0];
				break;
			case "RandomWildMultiplier":
				// The drawn multiplier's text stays two seconds on the screen.
				view.gameObject.AddComponent<RandomWildMultiplierFeatureView>().EndDelay = 2f;
				break;
			case "MultiScatterJackpot":
				// A module for each jackpot of the config, showing its amount.
				root.PrefabReferences.Prefabs.Add(Prefab("MultiScatterJackpotUI", go =>
				{
					MultiScatterJackpotUI ui = go.AddComponent<MultiScatterJackpotUI>();
					// One module per entry of the config's Jackpots array, so 4 jackpots make
					// Jackpot1 to Jackpot4. A config without MultiScatterJackpotConfig or Jackpots
					// throws.
					ui.JackpotModules = Enumerable.Range(1, JObject.Parse(Data(name).text)["MultiScatterJackpotConfig"]["Jackpots"].Count()).Select(i =>
					{
						MultiScatterJackpotModule module = Part<MultiScatterJackpotModule>(go, "Jackpot" + i);
						module.RewardText = Text(module.gameObject, "JackpotAmount");
						return module;
					}).ToList();
					FillAll(go);
				}));
				Setup<MultiScatterJackpotFeatureSetupScript>(root, features);
				break;
			case "WildBurst":
				// Transitions is an array, so it is rebuilt one longer. It must not be null here.
				root.Transitions = root.Transitions.Append(Part<SimpleTransition>(root.gameObject, "WildBurst")).ToArray();
				Setup<WildBurstFeatureSetupScript>(root, features);
				break;
			case "SymbolCallOut":
				root.AudioReferences.AudioClips.Add(Clip("symbolCallOut_uc"));
				Setup<SymbolCallOutFeatureSetupScript>(root, features);
				break;
		}
	}

	// The collapsing machine (its config <name>.json and <name>_scalar.json): its root, the reel game's view with its grid, and
	// its own UI (spin, lobby, credit, win and bet views) with the pay-per-symbol meter on the right anchor.
	static void CollapsingMachine(string name)
	{
		MainCamera().orthographic = true;
		CollapsingRootView root = Root(name, typeof(CollapsingRootView)).GetComponent<CollapsingRootView>();
		root.PrimaryView = EngineLoop.BuildAsset(() =>
		{
			CollapsingReelGameView view = Prefab("CollapsingReelGameView", null, typeof(CollapsingReelGameView)).GetComponent<CollapsingReelGameView>();
			view.GridView = Part<CollapsingGridView>(view.gameObject, "GridView");
			// Half a second per collapse.
			view.GridView.CollapseSeconds = 0.5f;
			// A gem for each symbol of the config, with its match and destroyed states.
			view.GridView.Symbols = JsonConvert.DeserializeObject<Collapsing.CollapsingReelConfig>(Data(name).text).SymbolWeights.Keys.Select(gem => new SymbolPair { Name = gem, Prefab = Prefab(gem, go =>
			{
				CollapsingSymbol symbol = go.AddComponent<CollapsingSymbol>();
				symbol.ActiveState = Child(go, "Active", typeof(tk2dSprite));
				symbol.MatchState = Child(go, "Matched");
				symbol.DestroyedState = Child(go, "Destroyed");
			}).GetComponent<CollapsingSymbol>() }).ToList();
			FillAll(view.gameObject);
			return view;
		});
		root.UI = EngineLoop.BuildAsset(() =>
		{
			CollapsingMachineUI ui = Prefab("CollapsingMachineUI", null, typeof(CollapsingMachineUI)).GetComponent<CollapsingMachineUI>();
			ui.SpinButton = Button(ui.gameObject, "SpinButton");
			ui.LobbyButton = Button(ui.gameObject, "LobbyButton");
			ui.CreditCounter = Part<CreditAmountTarget>(ui.gameObject, "CreditCounter");
			ui.WinCounter = Part<CreditAmountTarget>(ui.gameObject, "WinCounter");
			ui.BetView = Part<BetAmountView>(ui.gameObject, "BetView");
			ui.BetView.BetAmountTextMesh = Text(ui.BetView.gameObject, "BetAmount");
			GameObject right = Child(ui.gameObject, "RightAnchor", typeof(tk2dCameraAnchor));
			// The pay-per-symbol meter hangs off the middle of the right edge.
			right.GetComponent<tk2dCameraAnchor>().AnchorPoint = tk2dBaseSprite.Anchor.MiddleRight;
			PayPerSymbolView meter = Part<PayPerSymbolView>(right, "PayPerSymbol");
			meter.TextTarget = Text(meter.gameObject, "PayPerSymbolText");
			FillAll(ui.gameObject);
			return ui;
		});
	}

	/// <summary>
	/// The script's object is a child of Features named after T. The cast throws unless the root's
	/// view was already upgraded to GenericMachine.
	/// </summary>
	static T Setup<T>(GenericMachineRoot root, GameObject features) where T : GenericFeatureSetupScript
	{
		T script = Part<T>(features, typeof(T).Name);
		script.m_root = root;
		script.m_machine = (GenericMachine)root.MainMachineView;
		root.MachineFeatures.Add(script);
		return script;
	}

	// What the editor does when a component's script is swapped for a subclass: the new component keeps the old one's
	// fields, and every reference to the old one in the scene points at the new one. Done while the root is still inactive.
	static T Upgrade<T>(Component old) where T : Component
	{
		// The new component is added before the old one is destroyed so that its fields can be
		// copied across.
		T made = old.gameObject.AddComponent<T>();
		// Only fields declared in game types are copied, since GameFields stops at the first base
		// outside the game's assembly. T must derive from the old type, or SetValue throws.
		foreach (FieldInfo f in GameFields(old.GetType()))
		{
			f.SetValue(made, f.GetValue(old));
		}
		// Only references under s_Roots, inactive objects included, are redirected.
		foreach (GameObject root in s_Roots)
		{
			foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
			{
				foreach (FieldInfo f in GameFields(mb.GetType()))
				{
					object value = f.GetValue(mb);
					if (ReferenceEquals(value, old))
					{
						f.SetValue(mb, made);
					}
					else if (value is IList list && !(value is Array))
					{
						for (int i = 0; i < list.Count; i++)
						{
							if (ReferenceEquals(list[i], old))
							{
								list[i] = made;
							}
						}
					}
				}
			}
		}
		// Removed at once rather than at the end of the frame, so the rest of the build sees only
		// the new component.
		UnityEngine.Object.DestroyImmediate(old);
		return made;
	}

	static IEnumerable<FieldInfo> GameFields(Type type)
	{
		// Walks up the base types while they stay in the game's assembly. DeclaredOnly yields each
		// field once, including private fields of the bases.
		for (Type t = type; t != null && t.Assembly == typeof(LoadingBar).Assembly; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				yield return f;
			}
		}
	}
}
