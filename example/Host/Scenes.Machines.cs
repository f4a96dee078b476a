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
	// The multi-game machines: each plays the single-line machines that its config names together (MultiMachineRoot).
	static readonly string[] MultiMachines = { "TriplePlay7s" };

	static partial void RegisterMachines()
	{
		Scene("Slot", () => { Loader(typeof(SlotLoader)); FullMachines(); });
		Scene("SimpleSlot", () => { Loader(typeof(SlotLoader)); FullMachines(); });
		Resource("DialogPrefabs/OutOfCreditsDialogV2", OutOfCredits, typeof(OutOfCreditsDialogV2));
		Resource("DialogPrefabs/OutOfCreditsDialogXPromo", XPromoOutOfCredits, typeof(OutOfCreditsDialogXPromo));
		Resource("DialogPrefabs/SimpleProgressiveBetDialog", ProgressiveBet, typeof(SimpleProgressiveBetDialog));
		Resource("DialogPrefabs/AutoRewardPaylines/AutoRewardPaylines", PayTable, typeof(AutoInfoPaylinesDialog));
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
				Scene(name, () => { if (MultiMachines.Contains(name)) MultiMachine(name); else FullMachine(name); });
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
				// Each payline's blank line, shown while it pays; a video machine's pay table is made from its config.
				view.Paylines = Part<SimplePaylines>(view.gameObject, "Paylines");
				view.Paylines.Lines = config.Paylines.Select((p, i) => Child(view.Paylines.gameObject, "Payline" + (i + 1))).ToList();
				view.Paylines.HideAllLines();
				root.UseAutoInfoPaylines = config.MachineCategory == "Video";
			}
		}
	}

	// A multi-game machine (its config names its single-line machines): the full machine of the first made the multi root,
	// with a copy of its view for each further machine, one under the other.
	static void MultiMachine(string name)
	{
		TextAsset config = Data(name);
		List<string> machines;
		using (MemoryStream stream = new MemoryStream(config.bytes))
		{
			machines = new MultiMachineConfig(stream).Machines;
		}
		FullMachine(machines[0]);
		MultiMachineRoot root = Upgrade<MultiMachineRoot>(s_Roots.Select(r => r.GetComponent<SimpleMachineRoot>()).First(r => r != null));
		root.name = name;
		root.MultiConfigAsset = config;
		root.MachineViews = new List<SimpleMachineView> { root.MainMachineView };
		for (int i = 1; i < machines.Count; i++)
		{
			GameObject view = (GameObject)Object.Instantiate(root.MainMachineView.gameObject, root.transform);
			view.name = "MachineView" + (i + 1);
			view.transform.localPosition = new Vector3(0f, -8f * i, 0f);
			root.MachineViews.Add(view.GetComponent<SimpleMachineView>());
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

	// The pay table made from a machine's config: its overview, payouts and paylines tabs and its close button (each sending
	// its click to the dialog), the paylines' grid renderer, and the box of a payout: its symbols and a text for each count.
	static void PayTable(GameObject go)
	{
		AutoInfoPaylinesDialog dialog = go.GetComponent<AutoInfoPaylinesDialog>();
		dialog.OverviewButton = SendsClick(go, "OverviewButton", "OnClickOverview");
		dialog.PayoutsButton = SendsClick(go, "PayoutsButton", "OnClickPayout");
		dialog.PaylinesButton = SendsClick(go, "PaylinesButton", "OnClickPayline");
		SendsClick(go, "PayTableCloseButton", "Close");
		dialog.GridRenderer = Part<FastLineRenderer>(go, "GridRenderer");
		dialog.GridRenderer.gameObject.AddComponent<MeshRenderer>();
		dialog.AutoPayoutPrefab = EngineLoop.BuildAsset(() =>
		{
			AutoPayoutElement box = Prefab("Payout", null, typeof(AutoPayoutElement)).GetComponent<AutoPayoutElement>();
			box.SinglePay = Prefab("Pay", pay =>
			{
				pay.GetComponent<PayoutText>().Count = Text(pay, "Count");
				pay.GetComponent<PayoutText>().Payout = Text(pay, "Payout");
			}, typeof(PayoutText)).GetComponent<PayoutText>();
			box.PayoutStyles = new[] { box.SinglePay };
			box.SymbolView = Prefab("PayoutSymbol", null, typeof(SimpleSymbol), typeof(tk2dSprite), typeof(SymbolObjectName)).GetComponent<SimpleSymbol>();
			box.SymbolView.Sprite = box.SymbolView.GetComponent<tk2dSprite>();
			FillAll(box.SymbolView.gameObject);
			FillAll(box.gameObject);
			return box;
		});
	}

	static tk2dUIItem SendsClick(GameObject dialog, string name, string method)
	{
		tk2dUIItem button = Button(dialog, name);
		button.gameObject.AddComponent<ClickSendsMessage>().Set(dialog, method);
		return button;
	}

	// The out-of-credits dialog with a cross promotion: its image, shown once downloaded, whose click opens the promoted game.
	static void XPromoOutOfCredits(GameObject go)
	{
		OutOfCredits(go);
		GameObject image = Child(go, "CrossPromoImage", typeof(tk2dSprite), typeof(tk2dUIItem));
		image.AddComponent<ClickSendsMessage>().Set(go, "CrossPromoClick");
		image.SetActive(false);
		go.GetComponent<OutOfCreditsDialogXPromo>().CrossPromoSprite = image.GetComponent<tk2dSprite>();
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

	// The classic machine UI: bet -/+/max (each with its blank sound), spin, lobby, info, menu and buy buttons, credit/bet/win
	// counters, the level bar.
	static void ClassicUI(GameObject go)
	{
		ClassicMachineSpecificUI ui = go.GetComponent<ClassicMachineSpecificUI>();
		ui.BetButtonSounds = ui.BetButtonSoundsDown = new[] { Clip("BetButton") };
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
		SymbolView view = GetComponent<SymbolView>();
		string name = symbol != null ? symbol.SymbolName : view != null && view.Symbol != null ? view.Symbol.Name : null;
		if (!string.IsNullOrEmpty(name))
		{
			SuperSymbolComponent part = symbol == null ? null : ((List<SimpleSymbolComponent>)s_Parts.GetValue(symbol)).OfType<SuperSymbolComponent>().FirstOrDefault();
			gameObject.name = "Symbol_" + name + (part == null ? "" : " (super " + part.Size + "x" + part.Size + ": " + part.XOffset + "," + part.YOffset + ")");
		}
	}
}
