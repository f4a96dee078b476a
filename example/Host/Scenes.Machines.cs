// The machines' part of the start: each machine's scene built fuller than the plain builder does (the payline
// renderer with its mesh renderer, the prefab and audio references), registered again when the Slot/SimpleSlot
// loader scene opens; and the machine UI prefabs with their buttons (item, sprite and image button), counters and level bar.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DigitalRuby.FastLineRenderer;
using Engine;
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterMachines()
	{
		Scene("Slot", () => { Loader(typeof(SlotLoader)); FullMachines(); });
		Scene("SimpleSlot", () => { Loader(typeof(SlotLoader)); FullMachines(); });
		Resource("DialogPrefabs/OutOfCreditsDialogV2", OutOfCredits, typeof(OutOfCreditsDialogV2));
		Resource("DialogPrefabs/OutOfCreditsDialogXPromo", OutOfCredits, typeof(OutOfCreditsDialogXPromo));
		Resource("DialogPrefabs/SimpleProgressiveBetDialog", ProgressiveBet, typeof(SimpleProgressiveBetDialog));
		foreach (string ui in new[] { "Default", "Classic" })
		{
			Resource("MachineUI/" + ui + "MachineSpecificUI", ClassicUI, typeof(ClassicMachineSpecificUI));
		}
	}

	static void FullMachines()
	{
		foreach (BundleDescription bundle in ConfigManager.Instance.Bundles ?? new List<BundleDescription>())
		{
			string name = bundle.Name;
			if (name != null)
			{
				Scene(name, () => FullMachine(name));
			}
		}
	}

	static void FullMachine(string name)
	{
		Machine(name);
		SimpleMachineRoot root = s_Roots.Select(r => r.GetComponent<SimpleMachineRoot>()).First(r => r != null);
		root.PrefabReferences = Part<PrefabReferences>(root.gameObject, "PrefabReferences");
		SimpleMachineView view = root.MainMachineView;
		// A symbol is 2 units high: at 30 frames a second, a speed of 1 moves the reel 1.7 units a frame (25 symbols a
		// second), under one symbol, as the reel's wrap-around needs.
		view.SpinReelsSpeed = 1f;
		view.SpinAcceleration = 4f;
		view.AutomaticPaylineRenderer = Part<FastLineRenderer>(view.gameObject, "PaylineRenderer");
		view.AutomaticPaylineRenderer.gameObject.AddComponent<MeshRenderer>();
		foreach (SimpleReelView reel in view.Reels)
		{
			if (reel.SymbolViewPrefab.GetComponent<SymbolObjectName>() == null)
			{
				reel.SymbolViewPrefab.gameObject.AddComponent<SymbolObjectName>();
			}
		}
		root.BigWinAnimation = WinCelebration("BigWin", 0f);
		root.MegaWinAnimation = WinCelebration("MegaWin", 6f);
		root.UltraWinAnimation = WinCelebration("EpicWin", 8f);
		root.MiniJackpotWinAnimation = WinCelebration("MiniJackpotWin", 2f);
		root.MajorJackpotWinAnimation = WinCelebration("MajorJackpotWin", 2f);
		root.GrandJackpotWinAnimation = WinCelebration("GrandJackpotWin", 2f);
		SimpleTransition bigWin = Transition(root, "EnterBigWin", null);
		bigWin.Steps[0].Swappable = true;
		root.Transitions = (root.Transitions ?? new SimpleTransition[0]).Append(bigWin).ToArray();
		TextAsset freeSpins = Data(name + "_FreeSpin");
		if (freeSpins != null)
		{
			FreeSpins(root, freeSpins);
		}
		if (root.PhysicalConfigAsset != null)
		{
			using (MemoryStream stream = new MemoryStream(root.PhysicalConfigAsset.bytes))
			{
				SlotConfig config = new SlotConfig(stream);
				foreach (Symbol symbol in config.Symbols)
				{
					WinAnimation(name + "/Animations/VFX_Win_" + symbol.ArtAsset.Replace("symbol_", ""));
				}
				root.InfoAndPaylinesPrefab = InfoPanel(name, config);
			}
		}
	}

	// The machine's info page: its play button and a text for each payout of the pay table (named after the payout's key).
	static GameObject InfoPanel(string name, SlotConfig config)
	{
		return Prefab(name + "_reward_physical", go =>
		{
			Button(go, "InfoPlayButton");
			go.GetComponent<IndividualMachineInfoPanel>().PayoutTextMeshes = config.Payouts.Select(p => new IndividualMachineInfoPanel.PayoutEntry { Key = p.Key, TextMeshes = Text(go, "Pays " + p.Key) }).ToArray();
		}, typeof(IndividualMachineInfoPanel));
	}

	// A machine with free spins (its config <name>_FreeSpin): their reels (a copy of the machine's view, shown while they last),
	// the transitions into them and out of them with the summary of their win, and the machine's own minimal bottom bar.
	static void FreeSpins(SimpleMachineRoot root, TextAsset config)
	{
		GameObject view = (GameObject)Object.Instantiate(root.MainMachineView.gameObject, root.transform);
		view.name = "FreeSpinView";
		root.SecondaryMachines = new List<SimpleMachineRoot.SecondaryMachine> { new SimpleMachineRoot.SecondaryMachine { ConfigSuffix = "_FreeSpin", ConfigAsset = config, View = view.GetComponent<SimpleMachineView>(), MachineFeatures = new List<GenericFeatureSetupScript>() } };
		GameObject intro = Prefab("FreeSpinsIntro", go => Text(go, "FreeSpinsIntroText", "FREE SPINS"));
		GameObject summary = Prefab("FreeSpinsSummary", go => go.GetComponent<CreditAmountTarget>().TextField = Text(go, "FreeSpinsWinText"), typeof(CreditAmountTarget));
		root.Transitions = root.Transitions.Append(Transition(root, "EnterFreeSpin", intro)).Append(Transition(root, "ExitFreeSpin", summary)).ToArray();
		root.BottomUIOverride = EngineLoop.BuildAsset(() =>
		{
			GameObject go = Prefab("MinimalBottomUI", null, typeof(MinimalBottomUI));
			go.GetComponent<MinimalBottomUI>().WinAnimationSymbol = Prefab("WinAnimationSymbol", symbol => Text(symbol, "WinAmountText"), typeof(WinAmountSymbol));
			FillAll(go);
			return go.GetComponent<MinimalBottomUI>();
		});
		root.BottomUIText = "3 BONUS PAY 5 FREE SPINS";
	}

	static SimpleTransition Transition(SimpleMachineRoot root, string name, GameObject shown)
	{
		SimpleTransition transition = Part<SimpleTransition>(root.gameObject, name);
		transition.Root = root;
		transition.Steps = new List<SimpleTransition.TransitionStep> { new SimpleTransition.TransitionStep { DurationSeconds = 2f, PrefabToSpawn = shown == null ? new GameObject[0] : new[] { shown } } };
		return transition;
	}

	// A big, mega or epic win's celebration (shown by the EnterBigWin transition): its banner and the counted-up win amount.
	static SimpleMachineRoot.WinAnimation WinCelebration(string name, float duration)
	{
		return new SimpleMachineRoot.WinAnimation { Duration = duration, Prefab = Prefab(name, go =>
		{
			Child(go, "Banner", typeof(tk2dSprite));
			CreditAmountTarget amount = Part<CreditAmountTarget>(go, "WinAmount");
			amount.TextField = Text(amount.gameObject, "WinAmountText");
		}) };
	}

	// A symbol's win animation (loaded by its machine and art name): its static and animated parts.
	static void WinAnimation(string path)
	{
		Resource(path, go =>
		{
			SymbolAnimation anim = go.GetComponent<SymbolAnimation>();
			anim._staticGameObject = Child(go, "Static", typeof(tk2dSprite));
			anim._animatedGameObject = Child(go, "Animated", typeof(tk2dSprite));
		}, typeof(SymbolAnimation));
	}

	// The out-of-credits dialog: its two offers' buttons, each with its price text, and its more and close buttons.
	static void OutOfCredits(GameObject go)
	{
		OutOfCreditsDialogV2 dialog = go.GetComponent<OutOfCreditsDialogV2>();
		dialog.Slot1Button = Button(go, "Offer1Button");
		Text(dialog.Slot1Button.gameObject, "Price1");
		dialog.Slot2Button = Button(go, "Offer2Button");
		Text(dialog.Slot2Button.gameObject, "Price2");
		dialog.SeeMoreButton = Button(go, "SeeMoreButton");
		dialog.XButton = Button(go, "OutOfCreditsCloseButton");
	}

	// The progressive machine's bet choice: the qualifying and the lower bet, each on its button, and the grand jackpot.
	static void ProgressiveBet(GameObject go)
	{
		SimpleProgressiveBetDialog dialog = go.GetComponent<SimpleProgressiveBetDialog>();
		dialog.QualifyingBtn = Button(go, "QualifyingBetButton");
		Text(dialog.QualifyingBtn.gameObject, "QualifyingBet");
		dialog.NonQualifyingBtn = Button(go, "NonQualifyingBetButton");
		Text(dialog.NonQualifyingBtn.gameObject, "NonQualifyingBet");
		dialog.GrandJackpotText = Text(go, "GrandJackpotText");
	}

	// The classic machine UI: bet -/+/max, spin, lobby, info, menu and buy buttons, credit/bet/win counters, the level bar.
	static void ClassicUI(GameObject go)
	{
		ClassicMachineSpecificUI ui = go.GetComponent<ClassicMachineSpecificUI>();
		ui.BetAddButton = MachineButton(go, "BetAddButton");
		ui.BetSubtractButton = MachineButton(go, "BetSubtractButton");
		ui.BetMaxButton = MachineButton(go, "BetMaxButton");
		ui.SpinButton = MachineButton(go, "SpinButton");
		ui.LobbyButton = MachineButton(go, "BackButton");
		ui.InfoButton = MachineButton(go, "InfoButton");
		ui.MenuButton = MachineButton(go, "MenuButton");
		ui.AddCreditesButton = MachineButton(go, "AddCreditsButton");
		ui.CreditDisplay = Text(go, "CreditDisplay");
		ui.BetDisplay = Text(go, "BetDisplay");
		ui.WinDisplay = Text(go, "WinDisplay");
		ui.LevelUI = Part<LevelUI>(go, "LevelUI");
		Child(ui.LevelUI.gameObject, "XPAttach");
	}

	static tk2dUIItem MachineButton(GameObject parent, string name)
	{
		GameObject go = Child(parent, name, typeof(tk2dUIItem), typeof(ImageButton));
		ImageButton image = go.GetComponent<ImageButton>();
		image.ButtonObject = go.GetComponent<tk2dUIItem>();
		image.ImageSprite = Part<tk2dSprite>(go, "Image");
		image.DefaultImage = image.OnDownImage = "blank";
		return image.ButtonObject;
	}
}

// Names a reel's symbol object after the symbol it shows ("Symbol_<name>"), so that the host's `screen` shows the reels; a part
// of a super symbol says so, with its place in the block ("Symbol_Seven (super 2x2: 0,1)", reel and row in the block).
public class SymbolObjectName : MonoBehaviour
{
	static readonly System.Reflection.FieldInfo s_Parts = typeof(SimpleSymbol).GetField("SymbolComponents", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

	void LateUpdate()
	{
		SimpleSymbol symbol = GetComponent<SimpleSymbol>();
		if (symbol != null && !string.IsNullOrEmpty(symbol.SymbolName))
		{
			SuperSymbolComponent part = ((List<SimpleSymbolComponent>)s_Parts.GetValue(symbol)).OfType<SuperSymbolComponent>().FirstOrDefault();
			gameObject.name = "Symbol_" + symbol.SymbolName + (part == null ? "" : " (super " + part.Size + "x" + part.Size + ": " + part.XOffset + "," + part.YOffset + ")");
		}
	}
}
