// The bonus games' machines: each a reel machine (the host's Machine builder) whose secondary machines are the bonus games
// its config triggers, with the views, their buttons and the transitions between them that the editor would have wired.
using System;
using System.Collections.Generic;
using UnityEngine;
using DigitalRuby.FastLineRenderer;

public static partial class Scenes
{
	// Machine name, then its bonus games: config suffix (the file <machine>_<suffix>), the view's builder.
	static readonly Dictionary<string, (string Suffix, Func<GameObject, SimpleMachineFeature> View)[]> BonusMachines = new Dictionary<string, (string, Func<GameObject, SimpleMachineFeature>)[]>
	{
		{ "PickAWheel", new[] { ("PickN", (Func<GameObject, SimpleMachineFeature>)PickNView), ("MegaWheel", MegaWheelView), ("PreFSWheel", PreFSWheelView) } },
	};

	static partial void RegisterBonus()
	{
		Needs["SimpleMegaWheelMachine.WheelResult"] = "WheelDisplayObject";
		Needs["SimpleMegaWheelMachine.WheelWedge"] = "WheelWedge";
		foreach (var machine in BonusMachines)
		{
			string name = machine.Key;
			s_Machines.Add(name);
			Scene(name, () => BonusMachine(name, machine.Value));
			EngineLoop.RegisterAssetBundle(name, new AssetBundle(name, Prefab(name + "Machine", null), Prefab(name + "Small", null, typeof(tk2dSprite))));
		}
	}

	static void BonusMachine(string name, (string Suffix, Func<GameObject, SimpleMachineFeature> View)[] bonuses)
	{
		Machine(name);
		SimpleMachineRoot root = s_Roots.Find(r => r.name == name).GetComponent<SimpleMachineRoot>();
		if (root.MainMachineView.AutomaticPaylineRenderer == null)
		{
			root.MainMachineView.AutomaticPaylineRenderer = Part<FastLineRenderer>(root.MainMachineView.gameObject, "AutomaticPaylineRenderer");
			root.MainMachineView.AutomaticPaylineRenderer.gameObject.AddComponent<MeshRenderer>();
		}
		root.SecondaryMachines = new List<SimpleMachineRoot.SecondaryMachine>();
		List<SimpleTransition> transitions = new List<SimpleTransition>();
		foreach (var bonus in bonuses)
		{
			SimpleMachineFeature view = bonus.View(root.gameObject);
			view.gameObject.SetActive(false);
			root.SecondaryMachines.Add(new SimpleMachineRoot.SecondaryMachine { ConfigSuffix = "_" + bonus.Suffix, ConfigAsset = Data(name + "_" + bonus.Suffix), View = view, MachineFeatures = new List<GenericFeatureSetupScript>() });
		}
		// Entering a bonus is named after its machine's class (from the reels) or its bet resource (from another bonus); leaving after its bet resource.
		foreach (string t in new[] { "EnterPickNBonusMachine", "EnterPickN", "EnterMegaWheelBonusMachine", "EnterMegaWheel", "ExitMegaWheel", "ExitPickN", "EnterSimpleMemoryWheelBonusMachine", "EnterPreFSWheel", "ExitPreFSWheel" })
		{
			SimpleTransition transition = Part<SimpleTransition>(root.gameObject, t);
			transition.Root = root;
			transition.Steps = new List<SimpleTransition.TransitionStep> { new SimpleTransition.TransitionStep { DurationSeconds = 0.5f, PrefabToSpawn = new GameObject[0] } };
			transitions.Add(transition);
		}
		root.Transitions = transitions.ToArray();
	}

	// Pick-N: the bonus games to pick from, lit in turn until the selection lands on the drawn one.
	static SimpleMachineFeature PickNView(GameObject root)
	{
		SimplePickNMachineView view = Part<SimplePickNMachineView>(root, "PickNView");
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
	static SimpleMachineFeature MegaWheelView(GameObject root)
	{
		SimpleMegaWheelMachine view = Part<SimpleMegaWheelMachine>(root, "MegaWheelView");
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
		return view;
	}

	// The wheel before the free spins: its start, remaining and quick panels (children named after its fields, filled as the editor would).
	static SimpleMachineFeature PreFSWheelView(GameObject root)
	{
		return Part<PreFSWheelMachine>(root, "PreFSWheelView");
	}
}
