// The bonus games of the machines that have them: each bonus machine's scene (whoever builds it) gets, before it starts, its
// secondary machines (the bonus games its config triggers) with their views and buttons, and the transitions between them.
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	// Machine name, then its bonus games: config suffix (the file <machine>_<suffix>), the view's builder.
	static readonly Dictionary<string, (string Suffix, Func<GameObject, SimpleMachineFeature> View)[]> BonusMachines = new Dictionary<string, (string, Func<GameObject, SimpleMachineFeature>)[]>
	{
		{ "PickAWheel", new[] { ("PickN", (Func<GameObject, SimpleMachineFeature>)PickNView), ("MegaWheel", MegaWheelView) } },
		{ "GoneFishing", new[] { ("Fishing", (Func<GameObject, SimpleMachineFeature>)(go => go.AddComponent<SimpleFishingMachine>())) } },
		{ "PrizeWheel", new[] { ("PreFSWheel", (Func<GameObject, SimpleMachineFeature>)PreFSWheelView) } },
	};

	static partial void RegisterBonus()
	{
		Needs["SimpleMegaWheelMachine.WheelResult"] = "WheelDisplayObject";
		Needs["SimpleMegaWheelMachine.WheelWedge"] = "WheelWedge";
		// A new start (the engine reset) registers every machine's scene and bundle again, the bonus machines' too.
		s_Machines.Clear();
		SceneManager.sceneLoaded -= AddBonusGames;
		SceneManager.sceneLoaded += AddBonusGames;
	}

	// Whoever builds a bonus machine's scene, its root gets its bonus games before it starts (the scene is built, not yet started).
	static void AddBonusGames(Scene scene, LoadSceneMode mode)
	{
		(string Suffix, Func<GameObject, SimpleMachineFeature> View)[] bonuses;
		SimpleMachineRoot root = UnityEngine.Object.FindObjectOfType<SimpleMachineRoot>();
		if (root == null || !BonusMachines.TryGetValue(scene.name ?? "", out bonuses) || root.name != scene.name)
		{
			return;
		}
		string name = scene.name;
		root.SecondaryMachines = new List<SimpleMachineRoot.SecondaryMachine>();
		List<SimpleTransition> transitions = new List<SimpleTransition>();
		foreach (var bonus in bonuses)
		{
			SimpleMachineFeature view = bonus.View(Hidden(root.gameObject, bonus.Suffix + "View"));
			FillAll(view.gameObject);
			root.SecondaryMachines.Add(new SimpleMachineRoot.SecondaryMachine { ConfigSuffix = "_" + bonus.Suffix, ConfigAsset = Data(name + "_" + bonus.Suffix), View = view, MachineFeatures = new List<GenericFeatureSetupScript>() });
		}
		// Entering a bonus is named after its machine's class (from the reels) or its bet resource (from another bonus); leaving after its bet resource.
		foreach (string t in Transitions)
		{
			SimpleTransition transition = Hidden(root.gameObject, t).AddComponent<SimpleTransition>();
			transition.Root = root;
			transition.Steps = new List<SimpleTransition.TransitionStep> { new SimpleTransition.TransitionStep { DurationSeconds = 0.5f, PrefabToSpawn = new GameObject[0] } };
			transitions.Add(transition);
		}
		root.Transitions = (root.Transitions ?? new SimpleTransition[0]).Concat(transitions).ToArray();
		if (bonuses.Any(b => b.Suffix == "Fishing"))
		{
			Fish(root.MainMachineView.gameObject, 8);
		}
	}

	static readonly string[] Transitions =
	{
		"EnterPickNBonusMachine", "EnterPickN", "ExitPickN", "EnterMegaWheelBonusMachine", "EnterMegaWheel", "ExitMegaWheel",
		"EnterSimpleMemoryWheelBonusMachine", "EnterPreFSWheel", "ExitPreFSWheel", "EnterFishing", "ExitFishing",
	};

	// An object added to a running scene: inactive, so that nothing of it wakes before its fields are wired.
	static GameObject Hidden(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	// Pick-N: the bonus games to pick from, lit in turn until the selection lands on the drawn one.
	static SimpleMachineFeature PickNView(GameObject go)
	{
		SimplePickNMachineView view = go.AddComponent<SimplePickNMachineView>();
		string[] items = { "MegaWheel", "FreeSpin", "MegaWheelMultiplier" };
		view.BonusPrefabs = new PickNBonusItem[items.Length];
		for (int i = 0; i < items.Length; i++)
		{
			PickNBonusItem item = Part<PickNBonusItem>(view.gameObject, "Pick_" + items[i]);
			item.ResourceName = items[i];
			item.ActiveObject = Child(item.gameObject, "Lit");
			item.SelectedObject = Child(item.gameObject, "Selected");
			view.BonusPrefabs[i] = item;
		}
		view.BetAmountTarget = Part<CreditAmountTarget>(view.gameObject, "BetAmount");
		view.MultiplierTotalDisplay = Part<CreditAmountTarget>(view.gameObject, "MultiplierTotal");
		return view;
	}

	// The mega wheel: the wheel, its spin button (the player's click), and the win dialog with its texts.
	static SimpleMachineFeature MegaWheelView(GameObject go)
	{
		SimpleMegaWheelMachine view = go.AddComponent<SimpleMegaWheelMachine>();
		view.WheelObj = Part<SpinningWheel>(view.gameObject, "Wheel");
		view.WheelObj.WheelSprite = Part<tk2dSprite>(view.WheelObj.gameObject, "WheelSprite");
		view.WheelObj.TextLayer = Child(view.WheelObj.gameObject, "TextLayer");
		view.WheelObj.FontScale = 1f;
		view.SpinButton = Button(view.gameObject, "WheelSpinButton");
		view.ButtonText = Text(view.SpinButton.gameObject, "SpinText", "SPIN");
		view.WinDialog = Child(view.gameObject, "WinDialog");
		view.WinDialog.SetActive(false);
		view.WinText = Text(view.WinDialog, "WinText");
		view.RegularWinLayer = Child(view.WinDialog, "RegularWin");
		view.JackpotWinLayer = Child(view.WinDialog, "JackpotWin");
		view.WheelMultiplierText = Text(view.RegularWinLayer, "WheelMultiplierText");
		view.BetMultiplierText = Text(view.RegularWinLayer, "BetMultiplierText");
		view.Multiplier = Text(view.gameObject, "Multiplier");
		view.WedgeArt = Part<tk2dSprite>(view.RegularWinLayer, "WedgeArt");
		return view;
	}

	// The wheel before the free spins: its start, remaining and quick panels (children named after its fields, filled as the editor would).
	static SimpleMachineFeature PreFSWheelView(GameObject go)
	{
		return go.AddComponent<PreFSWheelMachine>();
	}

	// The fishing machine's reels show the fish to catch, each with its value (a slice of the fishing bonus times the bet).
	static void Fish(GameObject machineView, int count)
	{
		GameObject pond = Hidden(machineView, "Fish");
		FishingFeatureView view = pond.transform.parent.gameObject.AddComponent<FishingFeatureView>();
		view.FishValueContainers = new List<FishValueContainer>();
		for (int i = 0; i < count; i++)
		{
			FishValueContainer fish = Part<FishValueContainer>(pond, "Fish" + (i + 1));
			fish.Container = Part<tk2dSlicedSprite>(fish.gameObject, "Container");
			fish.Value = Text(fish.gameObject, "Value");
			view.FishValueContainers.Add(fish);
		}
		pond.SetActive(true);
	}
}
