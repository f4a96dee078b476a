// The progression's part of the start: what the challenges, achievements, rocket cards and missions look up in the scenes.
using System;
using System.Linq;
using DigitalRuby.FastLineRenderer;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	static partial void RegisterProgression()
	{
		Scene("PersistedElements", () =>
		{
			PersistedElements();
			// The label that tells where the challenges' config came from (ChallengeManager finds it by name).
			GameObject manager = s_Roots.Find(r => r.name == "PersistedElements");
			Child(manager, "ChallengeConfigTracker", typeof(GUIText), typeof(ChallengeConfigTracker));
			// The high roller's achievements screen that each high-roller machine makes its own of: three groups of three.
			manager.GetComponent<PersistedLogicManager>().UI.AchievementsDialog = Prefab("AchievementsDialog", go =>
			{
				go.GetComponent<AchievementDialog>().Groups = Enumerable.Range(1, 3).Select(g =>
				{
					AchievementGroupUI group = Part<AchievementGroupUI>(go, "AchievementGroup" + g);
					group.Items = Enumerable.Range(1, 3).Select(i =>
					{
						tk2dSprite item = Part<tk2dSprite>(group.gameObject, "Achievement" + g + "_" + i);
						Add(item.gameObject, new[] { typeof(tk2dUIItem) });
						Text(item.gameObject, "Title");
						Part<tk2dSprite>(item.gameObject, "Icon");
						return item;
					}).ToList();
					return group;
				}).ToList();
				FillAll(go);
			}, typeof(AchievementDialog)).GetComponent<AchievementDialog>();
		});
		NamedButtons("AchievementInfo", "Info", typeof(AchievementInfoDialog));
		NamedButtons("TimedChallengeDialog", "Challenge", typeof(TimedChallengeDialog));
		NamedButtons("RocketCard_FTUE", "FTUE", typeof(RocketCardFTUEDialog));
		NamedButtons("RocketCard_GrantCards", "Grant", typeof(RocketCardGrantDialog));
		NamedButtons("RocketCard_Album", "Album", typeof(RocketCardAlbumDialog));
		NamedButtons("RocketCard_Complete", "Complete", typeof(RocketCardCompletionDialog));
		// The lobby that LobbyLoader loads for a lobby none of the named ones: with a campaign, the mission app's stage map.
		Scene("Lobby1", () =>
		{
			if (StageManager.Instance.Stages == null || StageManager.Instance.Stages.Count == 0)
			{
				Lobby();
				return;
			}
			MissionLobby();
		});
		foreach (Type dialog in new[] { typeof(MissionSelectDialog), typeof(MissionCompleteDialog) })
		{
			Resource("DialogPrefabs/" + dialog.Name, go => go.GetComponent<MissionSelectDialog>().MissionSelectWidgetPrefab = SelectWidget(), dialog);
		}
		Resource("DialogPrefabs/MissionFreePlayDialog", go => go.GetComponent<MissionFreePlayDialog>().MissionSelectWidgetPrefab = SelectWidget(), typeof(MissionFreePlayDialog));
		SceneManager.sceneLoaded -= AddLobbyRocketCards;
		SceneManager.sceneLoaded += AddLobbyRocketCards;
		Resource("MachineUI/MissionMachineSpecificUI", MissionUI, typeof(MissionMachineSpecificUI));
	}

	// The machine UI of a mission's machine: the bet and spin buttons, the menu (whose map row leads back), the credit, bet,
	// win and energy counters, the level bar and the mission's effects.
	static void MissionUI(GameObject go)
	{
		MissionMachineSpecificUI ui = go.GetComponent<MissionMachineSpecificUI>();
		ui.BetAddButton = MachineButton(go, "BetAddButton");
		ui.BetSubtractButton = MachineButton(go, "BetSubtractButton");
		ui.SpinButton = MachineButton(go, "SpinButton");
		ui.MenuButton = MachineButton(go, "MenuButton");
		ui.CreditDisplay = Text(go, "CreditDisplay");
		ui.BetDisplay = Text(go, "BetDisplay");
		ui.WinDisplay = Text(go, "WinDisplay");
		ui.SecondaryResource = Text(go, "EnergyDisplay");
		// The effects of a decided mission and the keep-spinning text show only once the mission fires them.
		ui.MissionCompletionVFX = Child(go, "MissionCompletionVFX");
		ui.MissionFailureVFX = Child(go, "MissionFailureVFX");
		ui.KeepSpinningText = Child(go, "KeepSpinningText");
		foreach (GameObject hidden in new[] { ui.MissionCompletionVFX, ui.MissionFailureVFX, ui.KeepSpinningText })
		{
			hidden.SetActive(false);
		}
		ui.LevelUI = Part<LevelUI>(go, "LevelUI");
		Child(ui.LevelUI.gameObject, "XPAttach");
	}

	// A dialog whose buttons carry its own prefix ("FTUECloseButton", "GrantOpenButton"), so that `click` finds them beside other dialogs'.
	static void NamedButtons(string prefab, string prefix, Type dialog)
	{
		Resource("DialogPrefabs/" + prefab, go =>
		{
			Component c = go.GetComponent(dialog);
			foreach (System.Reflection.FieldInfo field in dialog.GetFields().Where(f => f.FieldType == typeof(tk2dUIItem)))
			{
				field.SetValue(c, Button(go, prefix + field.Name));
			}
		}, dialog);
	}

	// The lobby's rocket card button, which opens the album.
	static void AddLobbyRocketCards(UnityEngine.SceneManagement.Scene scene, LoadSceneMode mode)
	{
		LobbyMissionLogic map = UnityEngine.Object.FindObjectOfType<LobbyMissionLogic>();
		if (map != null && map.Carousel != null)
		{
			// The stage map has no carousel of machine cards.
			UnityEngine.Object.Destroy(map.Carousel.gameObject);
			map.Carousel = null;
		}
		if (Lobbies.Contains(scene.name))
		{
			GameObject lobby = new GameObject("RocketCards");
			lobby.SetActive(false);
			lobby.AddComponent<RocketCardLobbyLogic>().RocketCardButton = Button(lobby, "RocketCardButton");
			lobby.SetActive(true);
			// On a lobby of machine cards, the high roller's button, which enters the high-roller machine.
			LobbyOrthoLogic cards = UnityEngine.Object.FindObjectOfType<LobbyOrthoLogic>();
			if (cards != null && map == null)
			{
				cards.gameObject.AddComponent<HighRollerLobbyLogic>().HighRollerButton = Button(cards.gameObject, "HighRollerButton");
			}
		}
	}

	// The stage map: a card for each stage on the path (one prefab a stage type), the free play and hourly bonus buttons.
	static void MissionLobby()
	{
		Machines();
		MainCamera();
		LobbyMissionLogic lobby = Root("Lobby", typeof(LobbyMissionLogic)).GetComponent<LobbyMissionLogic>();
		lobby.PageContainer = Child(lobby.gameObject, "Pages").transform;
		lobby.ScrollArea = Part<tk2dUIScrollableArea>(lobby.gameObject, "ScrollArea");
		lobby.ScrollArea.contentContainer = lobby.PageContainer.gameObject;
		lobby.LevelView = Part<LevelView>(lobby.gameObject, "LevelView");
		Child(lobby.LevelView.gameObject, "XPAttach");
		lobby.LocalLobbyCardSprites = Art();
		Child(lobby.PageContainer.gameObject, "Map", typeof(RepeatingContainer));
		lobby.StageCardRoot = Child(lobby.PageContainer.gameObject, "Stages").transform;
		lobby.LineRenderer = Part<FastLineRenderer>(lobby.gameObject, "Path");
		Add(lobby.LineRenderer.gameObject, new[] { typeof(MeshRenderer) });
		lobby.FreePlayButton = Button(lobby.gameObject, "FreePlayButton");
		lobby.HourlyBonusMachineButton = Button(lobby.gameObject, "HourlyBonusMachineButton");
		lobby.StageCardPrefabs = Enum.GetNames(typeof(Stage.StageType)).Select(type => Prefab(type + "StageCard", go =>
		{
			StageCard card = go.GetComponent<StageCard>();
			card.Button = Button(go, "StageButton");
			card.TitleText = Text(go, "StageTitle");
			card.DescriptionText = Text(go, "StageDescription");
			FillAll(go);
		}, typeof(StageCard))).ToList();
	}

	// A machine of the mission select and free play dialogs: its picture, lock and mission icon, and its select button.
	static GameObject SelectWidget()
	{
		return Prefab("MissionSelectWidget", go =>
		{
			MissionSelectWidget widget = go.GetComponent<MissionSelectWidget>();
			widget.SelectButtonContainer = Child(go, "SelectButtonContainer");
			widget.SelectButton = Button(widget.SelectButtonContainer, "SelectButton");
			Add(widget.SelectButton.gameObject, new[] { typeof(BoxCollider) });
			FillAll(go);
		}, typeof(MissionSelectWidget));
	}
}
