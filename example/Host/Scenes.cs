// The start's scenes and prefabs: a builder for each scene the game loads and each prefab it loads by name, making the
// game's own components with blank placeholder art and the child objects its code looks up (Build.cs fills the rest).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Engine;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Registers a builder for each scene the game loads and for each prefab, dialog, machine UI
	/// and sound it loads by path, so that the host can make them when asked. Register must run
	/// first: LoadData fills s_Data from the Resources folder, then the base scenes and resources
	/// are registered, and only then do the partial Register methods of the other parts add theirs.
	/// The scene builders run later, when their scene is loaded. Lobby, MissionLobby and the slot
	/// loader call Machines, which uses s_Machines so that each machine's scene and bundle is
	/// registered once however often those scenes load.
	/// </summary>
	public const string First = "PreLobby";

	/// <summary>
	/// Each of these names gets the plain Lobby builder here; AddLobbyRocketCards also checks this
	/// list to decide where to add the rocket card button.
	/// </summary>
	static readonly string[] Lobbies = { "LobbyFull", "LobbyOrtho", "LobbyOrthoBigCards", "LobbyBase", "LobbyOrthoVIPBigCards", "Lobby1" };
	/// <summary>
	/// Keyed by file name without extension and compared ignoring case, so two files that differ
	/// only in extension or folder share one key, and the one read last wins.
	/// </summary>
	static readonly Dictionary<string, TextAsset> s_Data = new Dictionary<string, TextAsset>(StringComparer.OrdinalIgnoreCase);
	/// <summary>
	/// Names of machines whose scene and bundle are already registered. A name that differs only in
	/// case counts as the same machine.
	/// </summary>
	static readonly HashSet<string> s_Machines = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

	// Dialog prefabs under DialogPrefabs/: prefab name, then the game class on its root.
	static readonly string[,] Dialogs =
	{
		{ "MenuDialog", "MenuDialog" }, { "GenericDialog", "GenericDialog" }, { "GenericTextDialog", "GenericTextDialog" },
		{ "UserModNotif", "UserModNotif" }, { "XPromoDialog", "CrossPromoDialog" }, { "DailyBonusDialog", "DailyBonusDialog" },
		{ "FacebookGiftDialog", "FBGiftDialog" }, { "FacebookLoginPrompt", "FBLoginPrompt" }, { "LoadingPanel", "HelpDialog" },
		{ "IndividualMachineInfoDialog", "IndividualMachineInfoDialog" }, { "CRMDialog", "InterventionDialog" },
		{ "LeadersSummaryDialog", "LeadersSummaryDialog" }, { "LevelUpSpinDialog", "LevelUpSpinDialog" },
		{ "MachineLevelUpDialog", "MachineLevelUpDialog" }, { "MachineLockDialog", "MachineLockDialog" },
		{ "MarqueeDialog", "MarqueeDialog" }, { "MatchThreeBonusDialog", "MatchXBasicBonusFeatureDialogView" },
		{ "MissionCompleteDialog", "MissionCompleteDialog" }, { "MissionFreePlayDialog", "MissionFreePlayDialog" },
		{ "MissionSelectDialog", "MissionSelectDialog" }, { "NPSDialog", "NPSDialog" },
		{ "OutOfCreditsDialogV2", "OutOfCreditsDialogV2" }, { "OutOfCreditsDialogXPromo", "OutOfCreditsDialogXPromo" },
		{ "PiggyBankCollectDialog", "PiggyBankCollectDialog" }, { "PurchaseExecutor", "Assets.Payments.PurchaseExecutor" },
		{ "PurchaseExecutor_sweepstakes", "Assets.Payments.PurchaseExecutor" }, { "PurchaseProtectionDialog", "PurchaseProtectionDialog" },
		{ "RateAppDialog", "RateAppDialog" }, { "RateAppDialog_Step1", "RateAppDialogV2" }, { "RateAppFeedback", "RateAppFeedback" },
		{ "RateAppRequest", "RateAppRequest" }, { "RequestingLeadersDialog", "RequestingLeadersDialog" },
		{ "RespinCounterDialog", "RespinCounterDialog" }, { "RocketCard_Album", "RocketCardAlbumDialog" },
		{ "RocketCard_Complete", "RocketCardCompletionDialog" }, { "RocketCard_FTUE", "RocketCardFTUEDialog" },
		{ "RocketCard_GrantCards", "RocketCardGrantDialog" }, { "SaleDialogB", "SaleDialog" },
		{ "SimpleProgressiveBetDialog", "SimpleProgressiveBetDialog" }, { "SpendEnergyDialog", "SpendEnergyDialog" },
		{ "SpinStatsDialog", "SpinStatsDialog" }, { "Dialog_Sweepstakes_Intro", "SweepstakesIntroDialog" },
		{ "SymbolInfoDialog", "SymbolInfoDialog" }, { "SymbolUpgradeDialog", "SymbolUpgradeDialog" },
		{ "TermsOfService", "TermsOfServiceDialog" }, { "TimedChallengeDialog", "TimedChallengeDialog" },
		{ "TimedChallengeDialogDaily", "TimedChallengeDialogDaily" }, { "TimedChallengeDialogV2", "TimedChallengeDialogV2" },
		{ "TournamentResults", "TournamentResultsDialog" }, { "VIPBecomeMember", "VIPBecomeMemberDialog" },
		{ "VIPEducationDialog", "VIPEducationDialog" }, { "VIPMemberDialog", "VIPMemberDialog" },
		{ "VIPPurchaseDialog", "VIPPurchaseDialog" }, { "VIPPurchaseDialog_2", "VIPDeluxePurchaseDialog" },
		{ "VIPPurchaseDialog_3", "VIPDeluxePurchaseDialog" }, { "VIPPurchaseDialogWithPages", "VIPPurchaseDialogWithPages" },
		{ "BadgeUIDialog", "BadgeUIDialog" }, { "AutoRewardPaylines/AutoRewardPaylines", "AutoInfoPaylinesDialog" },
		{ "GameEventDialog", "GameEventDialog" }, { "GameEventDialog_1", "GameEventDialog" },
		{ "MachineEventInfoDialog", "MachineEventInfoDialog" }, { "MachineEventPreBonusDialog", "MachineEventPreBonusDialog" },
		{ "MachineEventWinDialog", "MachineEventWinDialog" }, { "ExpBadge", "ExpBadge" },
	};

	// Other prefabs loaded by path: path, then the game class on its root (none: a bare object).
	static readonly string[,] Prefabs =
	{
		{ "BonusFeatureEvents/MatchThree/MatchThreeBonusEventUI", "BasicFeatureUI" },
		{ "BonusFeatureEvents/Watermark/WatermarkBonusEventUI", "WatermarkFeatureUI" },
		{ "BonusFeatureEvents/Watermark/Watermark", "" }, { "BonusFeatureEvents/Watermark/WatermarkWinAnim", "" },
		{ "BonusFeatureEvents/Watermark/WatermarkLoseAnim", "" }, { "HighRollerTransition", "CameraTransitionType" },
		{ "MachineEventBonusPrefabs/MachineEventBonusView", "MainMachineEventBonusMachine" },
		{ "MachineEventBonusPrefabs/RaffleGifts", "BaseMachineEventBonusMachine" },
	};

	/// <summary>
	/// Each is registered as a clip at "Audio/&lt;name&gt;", for example "Audio/Reel_Stop".
	/// </summary>
	static readonly string[] Sounds =
	{
		"CreditsRollUp", "PayoutSound", "LevelUp", "RewardSummaryDialog", "RewardAppear", "CreditRollSingle", "StickyImpact",
		"Reel_Stop", "Diamonds_Collect", "CreditRoll_MusicLoop", "VIP_Card", "MachineLoadingMusic_uc", "machine_event_ticket_flyup",
		"machine_event_raffle_start", "machine_event_raffle_end", "machine_event_open_gift", "machine_event_music_raffle", "machine_event_bonus_end",
	};

	/// <summary>
	/// Each entry is "prefix:class". For example, "Hourly:HourlyMachineSpecificUI" registers
	/// "MachineUI/HourlyMachineSpecificUI" with the class HourlyMachineSpecificUI on its root.
	/// </summary>
	static readonly string[] MachineUIs = { "Default:ClassicMachineSpecificUI", "Classic:ClassicMachineSpecificUI", "Multi:MultiMachineSpecificUI", "Hourly:HourlyMachineSpecificUI" };

	public static void Register()
	{
		// Runs before anything else, so the data files are registered as resources and are in
		// s_Data before any machine builder calls Data.
		LoadData();
		Scene("PreLobby", PreLobby);
		Scene("PersistedElements", PersistedElements);
		// Game may yield no class; Loader then logs an error and builds nothing.
		Scene("LobbyLoader", () => Loader(Game("LobbyLoaderLogic")));
		foreach (string lobby in Lobbies)
		{
			Scene(lobby, Lobby);
		}
		Scene("Slot", () => Loader(typeof(SlotLoader)));
		Scene("SimpleSlot", () => Loader(typeof(SlotLoader)));
		// GetLength(0) is the number of rows: column 0 holds the path under DialogPrefabs/ and
		// column 1 holds the class name.
		for (int i = 0; i < Dialogs.GetLength(0); i++)
		{
			Resource("DialogPrefabs/" + Dialogs[i, 0], null, Game(Dialogs[i, 1]));
		}
		for (int i = 0; i < Prefabs.GetLength(0); i++)
		{
			Resource(Prefabs[i, 0], null, Game(Prefabs[i, 1]));
		}
		Resource("DialogPrefabs/CrossPromoLobbyCard", null, typeof(tk2dSprite), typeof(tk2dUIItem));
		foreach (string ui in MachineUIs)
		{
			string[] pair = ui.Split(':');
			// pair[0] gives the prefab's path and pair[1] its class. Every machine UI gets the
			// XPAttach child that its level bar looks up.
			Resource("MachineUI/" + pair[0] + "MachineSpecificUI", go => Child(go, "XPAttach"), Game(pair[1]));
		}
		foreach (string sound in Sounds)
		{
			EngineLoop.RegisterResource("Audio/" + sound, Clip(sound));
		}
		// A partial method that no part implements does nothing when called, so any of these parts
		// can be left out.
		RegisterLobby();
		RegisterMachines();
		RegisterBonus();
		RegisterFeatures();
		RegisterEconomy();
		RegisterProgression();
		RegisterEvents();
		RegisterSocial();
		RegisterBoot();
	}

	// What each part of the game adds to the builders above (Scenes.<Part>.cs).
	static partial void RegisterLobby();
	static partial void RegisterMachines();
	static partial void RegisterBonus();
	static partial void RegisterFeatures();
	static partial void RegisterEconomy();
	static partial void RegisterProgression();
	static partial void RegisterEvents();
	static partial void RegisterSocial();
	static partial void RegisterBoot();

	// The data files shipped in src/Resources (copied beside the host): each a TextAsset at its path, with and without extension.
	static void LoadData()
	{
		// AppContext.BaseDirectory is the host's own directory. Without a Resources folder there,
		// no data is loaded, and each machine falls back to Machine's default of five reels.
		string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
		if (!Directory.Exists(dir))
		{
			return;
		}
		foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
		{
			// Only the file name without extension becomes the asset's name and its s_Data key.
			TextAsset asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
			// The resource path keeps the folders and the extension, with forward slashes. For
			// example, Resources/Configs/Foo.json is registered as "Configs/Foo.json".
			EngineLoop.RegisterResource(Path.GetRelativePath(dir, file).Replace('\\', '/'), asset);
			s_Data[asset.name] = asset;
		}
	}

	static void PreLobby()
	{
		PreLobbyLogic logic = Root("PreLobby", typeof(PreLobbyLogic)).GetComponent<PreLobbyLogic>();
		logic.LoadCam = MainCamera();
		logic.ProgressBar = Bar();
		Root("PushHandler", typeof(PushHandler));
		// The object takes its name from the class's constant, so code that looks it up by that
		// name finds it.
		Root(DynamicParseInitializeBehaviour.PARSE_OBJECT_NAME, typeof(DynamicParseInitializeBehaviour));
	}

	static Camera MainCamera()
	{
		GameObject cam = Root("Main Camera", typeof(Camera), typeof(tk2dCamera));
		// Unity's Camera.main returns the first enabled camera tagged "MainCamera", so game code
		// using it finds this one.
		cam.tag = "MainCamera";
		return cam.GetComponent<Camera>();
	}

	static LoadingBar Bar()
	{
		LoadingBar bar = Root("LoadingBar", typeof(LoadingBar)).GetComponent<LoadingBar>();
		bar.HighlightSprite = Part<tk2dSlicedSprite>(bar.gameObject, "Highlight");
		bar.ProgressText = Text(bar.gameObject, "ProgressText", "Loading...");
		return bar;
	}

	// The scenes between screens (LobbyLoader, Slot): a loader with its camera and progress bar.
	static void Loader(Type loader)
	{
		if (loader == null)
		{
			Debug.LogError("Host: the loader's class is not in the build");
			return;
		}
		Component c = Root(loader.Name, loader).GetComponent(loader);
		// The fields are set by reflection, so the loader class needs a public field named
		// LoadCam. SlotLoader's bar field is named Progress, while other loaders use ProgressBar;
		// a missing field makes GetField return null and SetValue throw.
		loader.GetField("LoadCam").SetValue(c, MainCamera());
		loader.GetField(loader == typeof(SlotLoader) ? "Progress" : "ProgressBar").SetValue(c, Bar());
		if (loader == typeof(SlotLoader))
		{
			// Only the slot loader registers the machines, so the machine scene it loads next has
			// a builder.
			Machines();
		}
	}

	// The persisted elements: the logic manager and the UI that lives on through every scene, with its dialogs' parent.
	static void PersistedElements()
	{
		PersistedLogicManager manager = Root("PersistedElements", typeof(PersistedLogicManager)).GetComponent<PersistedLogicManager>();
		UILogic ui = Part<UILogic>(manager.gameObject, "UI");
		manager.UI = ui;
		ui.Camera = Part<Camera>(ui.gameObject, "UICamera");
		ui.FlipCamera = Part<Camera>(ui.gameObject, "FlipCamera");
		ui.NotifDisplay = Text(ui.gameObject, "Notif");
		ui.LargeNotifDisplay = Text(ui.gameObject, "LargeNotif");
		ui.BoardWinDisplay = Text(ui.gameObject, "BoardWin");
		LevelUpV3Dialog levelUp = Part<LevelUpV3Dialog>(ui.gameObject, "LevelUpDialog");
		// The chained assignment gives both zoom durations 0.3 seconds.
		levelUp.AnimationInZoomDuration = levelUp.AnimationOutZoomDuration = 0.3f;
		levelUp.CountMoneyTime = 1f;
		levelUp.WaitTimeTillClose = 2f;
		// The big win's banners show only while a big win is celebrated.
		BigWin bigWin = ui.BigWin = Part<BigWin>(ui.gameObject, "BigWin");
		// The names' order matches the assignments below: index 0 is Big and index 3 is
		// FiveOfAKind.
		tk2dSprite[] banners = new[] { "Big", "Mega", "Epic", "FiveOfAKind" }.Select(b => Part<tk2dSprite>(bigWin.gameObject, b)).ToArray();
		bigWin.Big = banners[0];
		bigWin.Mega = banners[1];
		bigWin.Epic = banners[2];
		bigWin.FiveOfAKind = banners[3];
		Array.ForEach(banners, b => b.gameObject.SetActive(false));
	}

	// Every lobby scene: the lobby logic, its page of machine cards (one card per machine of the game config), the
	// buttons and the credit and level views; also registers each machine's scene and bundle.
	static void Lobby()
	{
		// Registers the machine scenes and bundles before the lobby's cards can refer to them.
		Machines();
		MainCamera();
		LobbyOrthoLogic lobby = Root("Lobby", typeof(LobbyOrthoLogic)).GetComponent<LobbyOrthoLogic>();
		lobby.PageContainer = Child(lobby.gameObject, "PageContainer").transform;
		lobby.ScrollArea = Part<tk2dUIScrollableArea>(lobby.gameObject, "ScrollArea");
		lobby.ScrollArea.contentContainer = lobby.PageContainer.gameObject;
		lobby.LevelView = Part<LevelView>(lobby.gameObject, "LevelView");
		Child(lobby.LevelView.gameObject, "XPAttach");
		lobby.LocalLobbyCardSprites = Art();
		lobby.LobbyPagePrefab = EngineLoop.BuildAsset(() =>
		{
			LobbyPage page = Prefab("LobbyPage", null, typeof(LobbyPage)).GetComponent<LobbyPage>();
			page.CardParent = Child(page.gameObject, "Cards").transform;
			// Width and height of one card cell in world units: 20 by 24.
			page.SingleCardWidth = 20f;
			page.SingleCardHeight = 24f;
			page.SingleCardPrefab = Card("SingleCard");
			page.TallCardPrefab = Card("TallCard");
			page.BigCardPrefab = Card("BigCard");
			page.DeluxeSmallCardPrefab = Card("DeluxeSmallCard");
			page.VIPLobbyCard = Part<VIPBannerLogic>(page.gameObject, "VIPLobbyCard");
			Add(page.VIPLobbyCard.gameObject, new[] { typeof(tk2dUIItem) });
			FillAll(page.gameObject);
			return page;
		});
	}

	static LobbyCard Card(string name)
	{
		LobbyCard card = Prefab(name, null, typeof(LobbyCard), typeof(tk2dUIItem), typeof(MachineCardName)).GetComponent<LobbyCard>();
		card.Button = card.GetComponent<tk2dUIItem>();
		card.Image = Part<tk2dSprite>(card.gameObject, "Image");
		card.DescriptionText = Text(card.gameObject, "Description");
		// The cards are built without a favorites button.
		card.FavoritesButton = null;
		FillAll(card.gameObject);
		return card;
	}

	// Each machine of the game config: its scene (named after it, loaded by SlotLoader) and its asset bundle.
	static void Machines()
	{
		List<BundleDescription> bundles = ConfigManager.Instance.Bundles;
		// Without a bundle list nothing is registered, and the lobby has no machines to show.
		if (bundles == null)
		{
			return;
		}
		// Art receives every bundle's name, including duplicates and nulls, before the loop below
		// skips those.
		Art(bundles.Select(b => b.Name).ToArray());
		foreach (BundleDescription bundle in bundles)
		{
			string name = bundle.Name;
			// HashSet.Add returns false for a name that is already present, so a second lobby load
			// skips machines registered by the first.
			if (name == null || !s_Machines.Add(name))
			{
				continue;
			}
			Scene(name, () => Machine(name));
			// The bundle holds the machine's prefab "<name>Machine" and its small card sprite
			// "<name>Small".
			EngineLoop.RegisterAssetBundle(name, new AssetBundle(name, Prefab(name + "Machine", null), Prefab(name + "Small", null, typeof(tk2dSprite))));
		}
	}

	static TextAsset Data(string machine)
	{
		TextAsset asset;
		// An exact match, ignoring case, is preferred.
		if (s_Data.TryGetValue(machine, out asset))
		{
			return asset;
		}
		// Otherwise the first key that starts with the name is used. For example, Data("Foo")
		// returns "Foo_FreeSpin" when there is no "Foo". With several such keys, the result
		// depends on the dictionary's enumeration order. Returns null when nothing matches.
		return s_Data.Where(p => p.Key.StartsWith(machine, StringComparison.OrdinalIgnoreCase)).Select(p => p.Value).FirstOrDefault();
	}

	// A machine: the root with its reels config, the machine view with one reel per reel of the config, each reel
	// spinning blank symbols named after the config's symbols.
	static void Machine(string name)
	{
		TextAsset config = Data(name);
		// Used when the machine has no config file.
		int reels = 5;
		if (config != null)
		{
			using (MemoryStream stream = new MemoryStream(config.bytes))
			{
				// The config is read only for its reel count here; FullMachine reads it again for
				// the symbols and paylines.
				reels = new SlotConfig(stream).ReelCount;
			}
		}
		MainCamera();
		SimpleMachineRoot root = Root(name, typeof(SimpleMachineRoot)).GetComponent<SimpleMachineRoot>();
		root.PhysicalConfigAsset = config;
		root.MainMachineView = Part<SimpleMachineView>(root.gameObject, "MachineView");
		root.MainMachineView.PaylineText = Text(root.MainMachineView.gameObject, "PaylineText");
		// Base spin values; FullMachine replaces the speed and acceleration with 1 and 4.
		root.MainMachineView.SpinReelsSpeed = 60f;
		root.MainMachineView.SpinAcceleration = 240f;
		root.MainMachineView.SpinDelayBetweenReels = 0.1f;
		// A single symbol prefab, built once here and shared by every reel of this machine.
		SimpleSymbol symbol = EngineLoop.BuildAsset(() =>
		{
			SimpleSymbol s = Prefab("Symbol", null, typeof(SimpleSymbol), typeof(tk2dSprite)).GetComponent<SimpleSymbol>();
			s.Sprite = s.GetComponent<tk2dSprite>();
			FillAll(s.gameObject);
			return s;
		});
		root.MainMachineView.Reels = new List<SimpleReelView>();
		for (int i = 0; i < reels; i++)
		{
			SimpleReelView reel = Part<SimpleReelView>(root.MainMachineView.gameObject, "Reel" + (i + 1));
			// Reels are 2 units apart along x, so Reel3 sits at x = 4. Each box is 2 wide, so
			// neighbouring boxes touch without overlapping.
			reel.transform.localPosition = new Vector3(i * 2f, 0f, 0f);
			reel.SymbolHolder = Child(reel.gameObject, "Symbols").transform;
			reel.Box = reel.gameObject.AddComponent<BoxCollider>();
			reel.Box.size = new Vector3(2f, 6f, 1f);
			reel.SymbolViewPrefab = symbol;
			root.MainMachineView.Reels.Add(reel);
		}
	}
}

// Names a lobby card's object after its machine ("Card_<machine>"), so that the host's `click` can find it.
public class MachineCardName : MonoBehaviour
{
	/// <summary>
	/// Runs every frame. The name is set only once the card has a bundle, and it follows the bundle
	/// if the card is reused for another machine.
	/// </summary>
	void LateUpdate()
	{
		LobbyCard card = GetComponent<LobbyCard>();
		if (card != null && card.Bundle != null)
		{
			gameObject.name = "Card_" + card.Bundle.Name;
		}
	}
}
