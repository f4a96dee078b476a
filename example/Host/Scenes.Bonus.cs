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
		{ "PickAWheel", new[] { ("PickN", (Func<GameObject, SimpleMachineFeature>)PickNView), ("MegaWheel", MegaWheelView), ("PowerSpins", PowerSpinsView) } },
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
		SceneManager.sceneLoaded -= ClassicScenes;
		SceneManager.sceneLoaded += ClassicScenes;
		SceneManager.sceneLoaded -= AddRace;
		SceneManager.sceneLoaded += AddRace;
		Resource("DialogPrefabs/MatchThreeBonusDialog", MatchThreeDialog, typeof(MatchXBasicBonusFeatureDialogView));
	}

	// The classic machines with a bonus screen: machine name, the bonus view's builder (its config is the file <machine>_Bonus).
	static readonly Dictionary<string, Func<GameObject, BonusView>> ClassicBonuses = new Dictionary<string, Func<GameObject, BonusView>>
	{
		{ "PickAPrize", PickRandomView }, { "FindAPair", FindPairView }, { "HiLoCards", HiLoView }, { "DealOrNoDeal", DealView },
		{ "MoneyBags", MoneyBagsView }, { "TripleWheel", TripleWheelView },
		{ "Pyramid", PyramidView }, { "PickABarrel", PickBarrelView }, { "PickACard", PickCardView }, { "BigWheel", BigWheelView },
		{ "Pachinko", PachinkoView },
	};

	// The machine loader has registered every machine's scene (Scenes.Machines): the classic ones are built as GameLogic scenes.
	static void ClassicScenes(Scene scene, LoadSceneMode mode)
	{
		if (scene.name == "Slot")
		{
			foreach (var bonus in ClassicBonuses)
			{
				EngineLoop.RegisterScene(bonus.Key, () =>
				{
					s_Roots.Clear();
					GameLogic logic = Classic(bonus.Key, bonus.Value);
					s_Roots.ForEach(FillAll);
					// No progressive screen, and free-spin reels only where the machine has them: the game logic passes over those
					// it hasn't.
					logic.Progressive = null;
					if (!(logic.FreeSpinSlot is SlotMachineView))
					{
						logic.FreeSpinSlot = null;
					}
					s_Roots.ForEach(r => r.SetActive(true));
					s_Roots.Clear();
				});
			}
		}
	}

	// The sounds that the classic machine and its bonus games play by name.
	static readonly string[] ClassicSounds = { "Reel_Start", "AnticipationBuildup", "GetCoin", "GetFail", "CardSuccess", "RewardSummaryDialog", "Bonus_Barrel", "Bonus_Bullet", "Bonus_Fail", "Diamonds_Appear" };

	// A classic machine: its reels' view (the main slot), its free spins' reels where it has them (the config <machine>_FreeSpin)
	// with their counter and the gates picked before them, the bonus screen, and the game logic that switches between them.
	static GameLogic Classic(string name, Func<GameObject, BonusView> bonus)
	{
		MainCamera();
		// The game logic's object comes first, so that it goes first when the scene is left (its OnDestroy needs the machine UI
		// that the reels' view destroys); its component comes after the views', so that it starts after them.
		GameObject game = Root(name);
		SlotMachineView view = ClassicReels(name, name + "Slot", Data(name));
		view.IsPrimarySlot = true;
		TextAsset freeSpins = Data(name + "_FreeSpin");
		SlotMachineView freeSpinView = freeSpins == null ? null : ClassicReels(name, name + "FreeSpinSlot", freeSpins);
		if (freeSpinView != null)
		{
			Part<FreeSpinAmountTarget>(freeSpinView.gameObject, "FreeSpinsLeft").Text = Text(freeSpinView.gameObject, "FreeSpinsLeftText");
		}
		GameObject screen = Root(name + "Bonus");
		BonusView bonusView = bonus(screen);
		bonusView.MachineName = name;
		bonusView.ConfigAsset = Data(name + "_Bonus");
		Add(game, new[] { typeof(GameLogic) });
		GameLogic logic = game.GetComponent<GameLogic>();
		logic.MainSlot = view;
		logic.Bonus = bonusView;
		logic.FreeSpinSlot = freeSpinView;
		logic.Screens = new ScreenBehavior[] { view, bonusView, freeSpinView }.Where(v => v != null).ToArray();
		logic.Background = Part<BGManager>(logic.gameObject, "Background");
		view.GameLogic = bonusView.GameLogic = logic;
		if (freeSpinView != null)
		{
			freeSpinView.GameLogic = logic;
			logic.Background.FreeSpinTransition = Part<TempleGatesFreespinTransition>(logic.Background.gameObject, "FreeSpinGates");
			logic.Background.FreeSpinTransition.OptionButtons = Enumerable.Range(1, 3).Select(i =>
			{
				GameObject gate = Child(logic.Background.FreeSpinTransition.gameObject, "Gate" + i, typeof(tk2dUIItem), typeof(tk2dSprite));
				Text(Child(gate, "Reward"), "RewardText");
				return gate.GetComponent<tk2dUIItem>();
			}).ToArray();
			logic.Background.FreeSpinTransition.gameObject.SetActive(false);
		}
		logic.AudioReferences = Part<AudioClipReferences>(logic.gameObject, "AudioReferences");
		logic.AudioReferences.AudioClips = ClassicSounds.Select(Clip).ToList();
		logic.ReelPrefab = Prefab("Reel", reel =>
		{
			reel.GetComponent<ReelView>().SymbolPrefab = Prefab("Symbol", symbol => symbol.GetComponent<SymbolView>().SymbolImage = Child(symbol, "Image", typeof(tk2dSprite)), typeof(SymbolView), typeof(SymbolObjectName));
			FillAll(reel);
		}, typeof(ReelView), typeof(BoxCollider));
		return logic;
	}

	// A classic machine's reels' view, with its doober spawners and highlights.
	static SlotMachineView ClassicReels(string name, string root, TextAsset config)
	{
		SlotMachineView view = Root(root, typeof(SlotMachineView)).GetComponent<SlotMachineView>();
		view.MachineName = name;
		view.PhysicalConfig = new List<TextAsset> { config };
		view.ReelRect = new Vector4(0f, 0f, 6f, 6f);
		view.DooberSpawnerPrefab = Prefab("DooberSpawner", null, typeof(DooberEmitter));
		view.HighlightEffect = Prefab("Highlight", null, typeof(Highlight));
		return view;
	}

	// The pick bonus: the cards to pick, and what a pick turns up (a sprite with its text); the view's other parts are its fields' children.
	static BonusView PickRandomView(GameObject go)
	{
		PickRandomBonusView view = go.AddComponent<PickRandomBonusView>();
		view.Items = Pickables(go, "Pick", 6);
		view.ResultPrefab = PickResult();
		return view;
	}

	// The barrel pick: barrels rolling across the screen, and what a shot turns up (a barrel with its sprite and text).
	static BonusView PickBarrelView(GameObject go)
	{
		PickRandomBarrelBonusView view = go.AddComponent<PickRandomBarrelBonusView>();
		view.Items = Pickables(go, "Barrel", 6);
		for (int i = 0; i < view.Items.Length; i++)
		{
			MovingBarrel barrel = view.Items[i].gameObject.AddComponent<MovingBarrel>();
			barrel.Moving = true;
			barrel.LeftDirection = i % 2 == 0;
		}
		view.ResultPrefab = Prefab("BarrelResult", r => { Text(r, "Value"); Part<tk2dSprite>(r, "Art"); r.GetComponent<MovingBarrel>().Moving = true; }, typeof(MovingBarrel));
		view.WinningSpriteNames = new[] { "wildwest_bonus_gold", "wildwest_bonus_bag" };
		return view;
	}

	// The card pick: cards lying face down (a playing card each, with the text that its pick turns up).
	static BonusView PickCardView(GameObject go)
	{
		PickRandomCardBonusView view = go.AddComponent<PickRandomCardBonusView>();
		view.Items = Pickables(go, "Card", 6);
		foreach (tk2dUIItem item in view.Items)
		{
			Text(item.gameObject, "Value");
			PlayingCard card = item.gameObject.AddComponent<PlayingCard>();
			card.Suits = new[] { Part<tk2dSprite>(item.gameObject, "Suit") };
		}
		view.WinningSpriteNames = new[] { "card_coin" };
		view.EndSprite = "card_end";
		return view;
	}

	// Find a pair: the tiles (each of the config's three items lies under two of them).
	static BonusView FindPairView(GameObject go)
	{
		FindPairBonusView view = go.AddComponent<FindPairBonusView>();
		view.Items = Pickables(go, "Tile", 6);
		view.ResultPrefab = PickResult();
		return view;
	}

	static tk2dUIItem[] Pickables(GameObject go, string name, int count)
	{
		return Enumerable.Range(1, count).Select(i => Child(go, name + i, typeof(tk2dUIItem), typeof(tk2dSprite)).GetComponent<tk2dUIItem>()).ToArray();
	}

	static GameObject PickResult()
	{
		return Prefab("PickResult", r => { Text(r, "Value"); Part<tk2dSprite>(r, "Art"); });
	}

	// Hi-lo: the win table's steps (a frame with its amount each) and the playing card that each guess deals.
	static BonusView HiLoView(GameObject go)
	{
		HiLoBonusView view = go.AddComponent<HiLoBonusView>();
		view.RewardAmounts = Enumerable.Range(1, 6).Select(i => { GameObject step = Child(go, "Step" + i, typeof(tk2dSprite)); Text(step, "Amount"); return step; }).ToArray();
		view.CardPrefab = EngineLoop.BuildAsset(() =>
		{
			PlayingCard card = Prefab("PlayingCard", null, typeof(PlayingCard)).GetComponent<PlayingCard>();
			card.Suits = new[] { Part<tk2dSprite>(card.gameObject, "Suit") };
			card.ValueText = Text(card.gameObject, "CardValue");
			FillAll(card.gameObject);
			return card;
		});
		return view;
	}

	// Deal or no deal: the offer, the tries left and the take and retry buttons are the view's fields' children.
	static BonusView DealView(GameObject go)
	{
		return go.AddComponent<DealNoDealBonusView>();
	}

	// Money bags: the bags (each with its value) and their glows, one for each of the config's bag values.
	static BonusView MoneyBagsView(GameObject go)
	{
		MoneyBagsBonusView view = go.AddComponent<MoneyBagsBonusView>();
		view.BagsOrdered = Enumerable.Range(1, 5).Select(i => { tk2dSprite bag = Part<tk2dSprite>(go, "Bag" + i); Text(bag.gameObject, "BagValue"); return bag; }).ToList();
		view.GlowsOrdered = Enumerable.Range(1, 5).Select(i => Part<tk2dSprite>(view.BagsOrdered[i - 1].gameObject, "Glow")).ToList();
		view.WinDialog = Child(go, "WinDialog");
		view.WinningsText = Text(view.WinDialog, "WinningsText");
		return view;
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
		"EnterSimpleMemoryWheelBonusMachine", "EnterPreFSWheel", "ExitPreFSWheel", "EnterFishing", "ExitFishing", "EnterFreeSpin", "ExitFreeSpin",
	};

	// An object added to a running scene: inactive, so that nothing of it wakes before its fields are wired.
	static GameObject Hidden(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	// The triple wheel: the picker with its tickers (each with its lights), the three wheels, the spin button and the win dialog.
	static BonusView TripleWheelView(GameObject go)
	{
		TripleWheelBonusView view = go.AddComponent<TripleWheelBonusView>();
		view.PickerDialog = Child(go, "PickerDialog");
		view.PickerObjects = Pickables(view.PickerDialog, "Ticker", 5);
		Func<string, tk2dSprite[]> lights = name => view.PickerObjects.Select(p => Part<tk2dSprite>(p.gameObject, name)).ToArray();
		view.PickerObjectsOn = lights("On");
		view.PickerObjectsOff = lights("Off");
		view.PickerTickersOn = lights("TickerOn");
		view.PickerTickersOff = lights("TickerOff");
		view.PickerTickersAnimation = lights("TickerAnimation");
		view.TickersOn = lights("LightOn");
		view.TickersOff = lights("LightOff");
		view.WinGlowSprites = lights("WinGlow");
		view.View = Child(go, "Wheels");
		view.WheelObjGreen = Wheel(view.View, "GreenWheel");
		view.WheelObjYellow = Wheel(view.View, "YellowWheel");
		view.WheelObjRed = Wheel(view.View, "RedWheel");
		view.SpinButton = Button(view.View, "WheelSpinButton");
		view.WinDialog = Child(go, "WinDialog");
		view.WinText = Text(view.WinDialog, "WinText");
		view.CloseButton = Button(view.WinDialog, "CloseButton");
		return view;
	}

	// The pyramid: its rows of amulets (bottom row first, one for each item of the config's row), each row's progress
	// animation, and what a pick turns up (a sprite with its text and animations).
	static BonusView PyramidView(GameObject go)
	{
		PyramidProgressiveBonusView view = go.AddComponent<PyramidProgressiveBonusView>();
		int[] sizes = { 5, 4, 3, 3, 2, 1 };
		tk2dUIItem[][] rows = sizes.Select((n, row) => Enumerable.Range(0, n).Select(i =>
		{
			tk2dUIItem item = Child(go, "Amulet" + row + "_" + i, typeof(tk2dUIItem), typeof(tk2dSprite)).GetComponent<tk2dUIItem>();
			item.transform.localPosition = new Vector3(i * 2f, row * 2f, 0f);
			return item;
		}).ToArray()).ToArray();
		view.Row0 = rows[0];
		view.Row1 = rows[1];
		view.Row2 = rows[2];
		view.Row3 = rows[3];
		view.Row4 = rows[4];
		view.Row5 = rows[5];
		view.ProgressRowAnimations = sizes.Select((n, row) => Child(go, "ProgressRow" + row)).ToArray();
		view.ResultPrefab = Prefab("PyramidResult", r => { Text(r, "Value"); FillAll(r); }, typeof(tk2dSprite), typeof(ProgressiveResultItem));
		return view;
	}

	// The classic mega wheel: the wheel, its spin button (the player's click), and the win dialog with its texts.
	static BonusView BigWheelView(GameObject go)
	{
		MegaWheelBonusView view = go.AddComponent<MegaWheelBonusView>();
		view.View = Child(go, "View");
		view.WheelObj = Wheel(view.View, "Wheel");
		view.SpinButton = Button(view.View, "WheelSpinButton");
		view.ButtonText = Text(view.SpinButton.gameObject, "SpinText", "SPIN");
		view.WinDialog = Child(go, "WinDialog");
		view.WinText = Text(view.WinDialog, "WinText");
		view.RegularWinLayer = Child(view.WinDialog, "RegularWin");
		view.WheelMultiplierText = Text(view.RegularWinLayer, "WheelMultiplierText");
		view.BetMultiplierText = Text(view.RegularWinLayer, "BetMultiplierText");
		view.WedgeText = Text(view.RegularWinLayer, "WedgeText");
		view.WedgeArt = Part<tk2dSprite>(view.RegularWinLayer, "WedgeArt");
		return view;
	}

	// Pachinko: the pegs, the buckets (each with its area, named after the config's bucket, and its reward), the ball that a tap
	// drops, the texts of the balls left and the win, the tutorial pane, and the drop area (layer 8) that a tap's ray meets.
	static BonusView PachinkoView(GameObject go)
	{
		PachinkoBonusView view = go.AddComponent<PachinkoBonusView>();
		for (int i = 0; i < 8; i++)
		{
			PachinkoPeg peg = Child(go, "Peg" + (i + 1), typeof(PachinkoPeg), typeof(tk2dSprite)).GetComponent<PachinkoPeg>();
			peg.StandardSprite = "pachinko_peg";
			peg.MultiplierSprite = "pachinko_peg_multiplier";
		}
		view.Buckets = new[] { "Small", "BigWin", "Exp", "Medium" }.Select((name, i) =>
		{
			PachinkoBucket bucket = Part<PachinkoBucket>(go, "Bucket" + (i + 1));
			bucket.RewardText = Text(bucket.gameObject, "RewardText");
			bucket.RewardImage = Part<tk2dSprite>(bucket.gameObject, "RewardImage");
			PachinkoBucketArea area = Part<PachinkoBucketArea>(bucket.gameObject, "Area");
			area.BucketName = name;
			area.Bucket = bucket;
			return bucket;
		}).ToList();
		view.BallText = Text(go, "BallText");
		view.CreditsText = Text(go, "CreditsText");
		view.ExpText = Text(go, "ExpText");
		view.TutorialPane = Child(go, "TutorialPane");
		Text(view.TutorialPane, "TutorialText", "Tap to drop a ball");
		GameObject drop = Child(go, "DropArea", typeof(BoxCollider));
		drop.layer = 8;
		drop.transform.localPosition = new Vector3(0f, 0f, 10f);
		drop.GetComponent<BoxCollider>().size = new Vector3(30f, 20f, 1f);
		view.BallPrefab = EngineLoop.BuildAsset(() =>
		{
			PachinkoBall ball = Prefab("Ball", null, typeof(PachinkoBall), typeof(tk2dSprite), typeof(PachinkoHitSound)).GetComponent<PachinkoBall>();
			ball.View = view;
			FillAll(ball.gameObject);
			return ball;
		});
		return view;
	}

	static SpinningWheel Wheel(GameObject parent, string name)
	{
		SpinningWheel wheel = Part<SpinningWheel>(parent, name);
		wheel.WheelSprite = Part<tk2dSprite>(wheel.gameObject, "WheelSprite");
		wheel.TextLayer = Child(wheel.gameObject, "TextLayer");
		wheel.FontScale = 1f;
		return wheel;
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

	// The free power spins that Pick-N may pick: the machine's reels again (a copy of its reels' view beside it), spun for free while they last.
	static SimpleMachineFeature PowerSpinsView(GameObject go)
	{
		Transform root = go.transform.parent;
		GameObject view = (GameObject)UnityEngine.Object.Instantiate(root.GetComponent<SimpleMachineRoot>().MainMachineView.gameObject, root);
		view.name = "PowerSpinsReels";
		return view.GetComponent<SimpleMachineView>();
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

	// The wheel before the free spins: its start, remaining and quick panels and the texts of the slice and the win (children named after its
	// fields, filled as the editor would).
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

	// A machine whose config has RacingConfigs runs a race on its reels' view: the contenders on the track (as many as its
	// stages have), the dialog where the player picks one and starts the race, the in-the-lead toaster with the reward won.
	static void AddRace(Scene scene, LoadSceneMode mode)
	{
		SimpleMachineRoot root = UnityEngine.Object.FindObjectOfType<SimpleMachineRoot>();
		if (root == null || root.name != scene.name || root.PhysicalConfigAsset == null)
		{
			return;
		}
		List<Engine.RacingConfig> stages = new Engine.SlotConfig(new System.IO.MemoryStream(root.PhysicalConfigAsset.bytes)).RacingConfigs;
		if (stages == null || stages.Count == 0)
		{
			return;
		}
		GameObject go = root.MainMachineView.gameObject;
		go.AddComponent<ScrollingBackgroundView>();
		RacingFeatureDialogView dialogs = go.AddComponent<RacingFeatureDialogView>();
		RacingFeatureView race = go.AddComponent<RacingFeatureView>();
		race.DynamicContentContainer = Child(go, "Track");
		race.Contenders = Enumerable.Range(1, stages.Max(s => s.Contenders)).Select(i => Child(race.DynamicContentContainer, "Contender" + i, typeof(tk2dSprite))).ToList();
		race.ContenderColors = race.Contenders.Select((c, i) => new[] { Color.red, Color.blue, Color.green, Color.yellow }[i % 4]).ToList();
		dialogs.SelectContenderDialog = Child(go, "SelectContenderDialog");
		dialogs.ContenderButtons = race.Contenders.Select(c => Button(dialogs.SelectContenderDialog, "Pick" + c.name)).ToList();
		dialogs.StartButton = Button(dialogs.SelectContenderDialog, "StartRaceButton");
		race.InTheLeadToaster = Child(go, "InTheLeadToaster");
		Part<CreditAmountTarget>(race.InTheLeadToaster, "Reward").TextField = Text(race.InTheLeadToaster, "RewardText");
		Fill(race, 0);
		race.GoalEndTransform.localPosition = new Vector3(10f, 0f, 0f);
		race.DistancePerMoveUnit = 0.1f;
		race.ContenderMoveSpeed = race.RewardFlyInSpeed = race.ToasterZoomTime = race.ContenderCollectRewardBlinkSpeed = 0.2f;
		race.ToasterShowTime = race.InstructionToasterShowTime = race.ContenderAnimationRotationMinSpeed = race.ContenderAnimationRotationMaxSpeed = 1f;
		race.ContenderNumberOfBlinks = 2f;
		race.DynamicContainerScrollTime = race.DynamicContainerScrollTimeBack = 2f;
	}

	// The match-X pick dialog: nine pickables (each at its location, named after it), a meter for each result of the match
	// three event's config (its picks so far and its win), and the roll-up of the win at the end.
	static void MatchThreeDialog(GameObject go)
	{
		MatchXBonusFeatureView view = Part<MatchXBonusFeatureView>(go, "MatchThreeView");
		go.GetComponent<MatchXBasicBonusFeatureDialogView>().View = view;
		view.PickableObject = Prefab("Pickable", p => p.GetComponent<SimpleMatchThreePickItem>().AssetSprite = Part<tk2dSprite>(p, "Asset"), typeof(SimpleMatchThreePickItem), typeof(PickableName));
		view.PickableLocations = Enumerable.Range(1, 9).Select(i => Child(view.gameObject, "Location" + i).transform).ToArray();
		view.EventMeters = new[] { "Cherry", "Bell", "Seven" }.Select(asset =>
		{
			MatchThreeEventMeter meter = Part<MatchThreeEventMeter>(view.gameObject, asset + "Meter");
			meter.assetName = asset;
			meter.winnings = Text(meter.gameObject, "Winnings");
			meter.fill = Enumerable.Range(1, 3).Select(i => Child(meter.gameObject, "Fill" + i)).ToList();
			return meter;
		}).ToList();
		view.RollupObject = Part<CreditAmountTarget>(view.gameObject, "Rollup");
		view.RollupObject.TextField = Text(view.RollupObject.gameObject, "RollupText");
		view.RollupObject.gameObject.SetActive(false);
	}
}

// Names a match-X pickable after its location ("Pick<n>"), so that the host's `click` tells them apart.
public class PickableName : MonoBehaviour
{
	void LateUpdate()
	{
		if (transform.parent != null)
		{
			gameObject.name = transform.parent.name.Replace("Location", "Pick");
		}
	}
}
