// The events' part of the start: the prefabs of the game events, offers and messages that need more than Fill gives
// them. Their buttons carry names of their own (as in the editor), so that `click` finds them beside other dialogs'.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	static partial void RegisterEvents()
	{
		RegisterLeaders();
		Resource("DialogPrefabs/GameEventDialog", GameEventDialog, typeof(GameEventDialog));
		Resource("DialogPrefabs/GameEventDialog_1", GameEventDialog, typeof(GameEventDialog));
		Scene("PreLobby", PreLobbyWithPush);
		Resource("DialogPrefabs/CRMDialog", InterventionDialog, typeof(InterventionDialog));
		Resource("DialogPrefabs/EmailRequest", EmailRequest, typeof(EmailRequest));
		Resource("DialogPrefabs/NPSDialog", NPSDialog, typeof(NPSDialog));
		Resource("DialogPrefabs/RateAppDialog_Step1", RateAppDialog, typeof(RateAppDialogV2));
		SceneManager.sceneLoaded -= AddLobbyRateApp;
		SceneManager.sceneLoaded += AddLobbyRateApp;
		SceneManager.sceneLoaded -= AddTournamentCards;
		SceneManager.sceneLoaded += AddTournamentCards;
		Resource("DialogPrefabs/MarqueeDialog", MarqueeDialog, typeof(MarqueeDialog));
		NamedButtons("Dialog_Sweepstakes_Intro", "Sweepstakes", typeof(SweepstakesIntroDialog));
	}

	// The Marquee Rewards dialog: its intro, login (account number and birthday fields with their clear buttons), account and
	// failure pages, each with its own buttons and texts.
	static void MarqueeDialog(GameObject go)
	{
		MarqueeDialog dialog = go.GetComponent<MarqueeDialog>();
		dialog.IntroPage = Child(go, "MarqueeIntroPage");
		dialog.IntroPageOK = Button(dialog.IntroPage, "MarqueeIntroOkButton");
		dialog.IntroPageX = Button(dialog.IntroPage, "MarqueeIntroCloseButton");
		dialog.LoginPage = Child(go, "MarqueeLoginPage");
		dialog.LoginPageOK = Button(dialog.LoginPage, "MarqueeLoginOkButton");
		dialog.LoginPageX = Button(dialog.LoginPage, "MarqueeLoginCloseButton");
		dialog.AccountNumberInput = Part<tk2dUITextInput>(dialog.LoginPage, "MarqueeAccountInput");
		dialog.AccountNumberClear = Button(dialog.LoginPage, "MarqueeAccountClearButton");
		dialog.BirthdayInput = Part<tk2dUITextInput>(dialog.LoginPage, "MarqueeBirthdayInput");
		dialog.BirthdayClear = Button(dialog.LoginPage, "MarqueeBirthdayClearButton");
		dialog.InvalidEntryText = Text(dialog.LoginPage, "MarqueeInvalidEntry", "Please enter your account number and birthday (MMDDYYYY)");
		dialog.AccountPage = Child(go, "MarqueeAccountPage");
		dialog.AccountPageOK = Button(dialog.AccountPage, "MarqueeAccountOkButton");
		dialog.AccountNumber = Text(dialog.AccountPage, "MarqueeAccountNumber");
		dialog.TierLevel = Text(dialog.AccountPage, "MarqueeTier");
		dialog.TierPoints = Text(dialog.AccountPage, "MarqueeTierPoints");
		dialog.MarqueeComps = Text(dialog.AccountPage, "MarqueeComps");
		dialog.MembershipStart = Text(dialog.AccountPage, "MarqueeMemberSince");
		dialog.FailPage = Child(go, "MarqueeFailPage");
		dialog.FailPageOK = Button(dialog.FailPage, "MarqueeFailOkButton");
		dialog.FailPageTitle = Text(dialog.FailPage, "MarqueeFailTitle");
		dialog.FailPageText = Text(dialog.FailPage, "MarqueeFailText");
		dialog.Loading = Child(go, "MarqueeLoading");
	}

	// The loading screen, its push plugin's object kept under the push handler, which lives on through every scene (as
	// the plugin's object must, for the pushes that arrive while the game runs).
	static void PreLobbyWithPush()
	{
		PreLobby();
		GameObject push = s_Roots.First(r => r.GetComponent<PushHandler>() != null);
		GameObject parse = s_Roots.First(r => r.GetComponent<DynamicParseInitializeBehaviour>() != null);
		s_Roots.Remove(parse);
		parse.transform.SetParent(push.transform, false);
		parse.SetActive(true);
	}

	// The game event dialog: the event's picture, its remaining time and text, the action (to the store) and close buttons.
	static void GameEventDialog(GameObject go)
	{
		GameEventDialog dialog = go.GetComponent<GameEventDialog>();
		dialog.ActionButton = Button(go, "EventActionButton");
		dialog.CloseButton = Button(go, "EventCloseButton");
		dialog.EventImage = Part<tk2dSprite>(go, "EventImage");
		dialog.TimeRemaining = Text(go, "EventTimeRemaining");
		dialog.ComingSoon = Text(go, "EventText");
	}

	// The intervention (CRM) dialog: its OK button, a labelled item.
	static void InterventionDialog(GameObject go)
	{
		InterventionDialog dialog = go.GetComponent<InterventionDialog>();
		dialog.OKButton = Child(go, "InterventionOkButton", typeof(GenericButton), typeof(tk2dUIItem)).GetComponent<GenericButton>();
		Text(dialog.OKButton.gameObject, "Label");
	}

	// The machines' tournament window gets its player card prefab (the ladder's and the results' cards are made from it).
	static void AddTournamentCards(UnityEngine.SceneManagement.Scene scene, LoadSceneMode mode)
	{
		UILogic ui = scene.name == "PersistedElements" ? UnityEngine.Object.FindObjectOfType<UILogic>() : null;
		if (ui != null && ui.TournamentWindow != null)
		{
			ui.TournamentWindow.TournamentPlayerCardPrefab = Prefab("TournamentPlayerCard", FillAll, typeof(TournamentPlayerCard));
		}
	}

	// The email request: the address field (its edits tell the dialog), the submit and no-thanks buttons (their clicks call
	// the dialog's handlers, as the editor's tk2d send-message targets do) and the reward text whose XXX the dialog fills.
	static void EmailRequest(GameObject go)
	{
		EmailRequest dialog = go.GetComponent<EmailRequest>();
		dialog.EmailInputBox = Part<tk2dUITextInput>(go, "EmailInput");
		dialog.SubmitButton = Button(go, "EmailSubmitButton");
		dialog.SubmitButton.gameObject.AddComponent<BoxCollider>();
		dialog.SubmitButton.gameObject.AddComponent<ClickSendsMessage>().Set(go, "SubmitButtonClick");
		dialog.ForfeitButton = Button(go, "EmailForfeitButton");
		dialog.ForfeitButton.gameObject.AddComponent<ClickSendsMessage>().Set(go, "ForfeitButtonClick");
		dialog.RewardText = Text(go, "EmailRewardText", "XXX credits for your email address!");
	}

	// The machine rating survey (NPS): five rating tabs ("Rating1".."Rating5"), the submit button and the close button.
	static void NPSDialog(GameObject go)
	{
		NPSDialog dialog = go.GetComponent<NPSDialog>();
		dialog.RadioButtons = Part<TabSet>(go, "Ratings");
		for (int i = 1; i <= 5; i++)
		{
			dialog.RadioButtons.Tabs.Add(Child(dialog.RadioButtons.gameObject, "Rating" + i, typeof(Tab), typeof(tk2dUIItem)).GetComponent<Tab>());
		}
		dialog.ActionButton = Child(go, "NPSSubmitButton", typeof(tk2dUIItem), typeof(GenericButton), typeof(tk2dSlicedSprite)).GetComponent<tk2dUIItem>();
		dialog.XButton = Button(go, "NPSCloseButton");
	}

	// The rate-us dialog: its rating page of five stars ("Star1".."Star5") and its review page with the review button.
	static void RateAppDialog(GameObject go)
	{
		RateAppDialogV2 dialog = go.GetComponent<RateAppDialogV2>();
		dialog.CloseButton = Button(go, "RateCloseButton");
		dialog.RatePage = Child(go, "RatePage");
		dialog.Stars = Enumerable.Range(1, 5).Select(i => Button(dialog.RatePage, "Star" + i)).ToArray();
		dialog.ReviewPage = Child(go, "ReviewPage");
		dialog.ReviewButton = Button(dialog.ReviewPage, "RateReviewButton");
		dialog.RewardText = Text(dialog.ReviewPage, "RateRewardText");
	}

	// The lobby's rate-us button (shown while the bonus timer runs) gets its timer text, which the lobby finds by name.
	static void AddLobbyRateApp(UnityEngine.SceneManagement.Scene scene, LoadSceneMode mode)
	{
		LobbyOrthoLogic lobby = Lobbies.Contains(scene.name) ? UnityEngine.Object.FindObjectOfType<LobbyOrthoLogic>() : null;
		if (lobby != null && lobby.RateAppPostBonusUI != null)
		{
			Text(lobby.RateAppPostBonusUI.gameObject, "Text", "Rate Us");
		}
	}
}

// A button whose click sends a message to its target, as a tk2d UI item's send-message target does in the editor.
public class ClickSendsMessage : MonoBehaviour
{
	public GameObject Target;
	public string Method;

	public void Set(GameObject target, string method)
	{
		Target = target;
		Method = method;
	}

	void Start()
	{
		GetComponent<tk2dUIItem>().OnClick += () => Target.SendMessage(Method);
	}
}

// The weekly leaders (real-time tournaments): the lobby's button with the player's rank and the week's timer, the dialogs
// asking for the boards, of the jackpot (the week's first, with its collect button) and of the summary (rank and score of
// this and last week).
public static partial class Scenes
{
	static void RegisterLeaders()
	{
		SceneManager.sceneLoaded -= AddWeeklyLeaders;
		SceneManager.sceneLoaded += AddWeeklyLeaders;
		Resource("DialogPrefabs/RequestingLeadersDialog", go => go.GetComponent<RequestingLeadersDialog>().CloseButton = Button(go, "LeadersRequestCloseButton"), typeof(RequestingLeadersDialog));
		Resource("DialogPrefabs/LeadersJackpotDialog", go =>
		{
			go.GetComponent<LeadersJackpotDialog>().OKButton = Child(go, "LeadersCollectButton", typeof(tk2dUIItem), typeof(GenericButton)).GetComponent<tk2dUIItem>();
			Text(go.GetComponent<LeadersJackpotDialog>().OKButton.gameObject, "Label");
		}, typeof(LeadersJackpotDialog));
		Resource("DialogPrefabs/LeadersSummaryDialog", LeadersSummaryDialog, typeof(LeadersSummaryDialog));
	}

	static void LeadersSummaryDialog(GameObject go)
	{
		LeadersSummaryDialog dialog = go.GetComponent<LeadersSummaryDialog>();
		dialog.OKButton = Button(go, "LeadersOkButton");
		dialog.CurrentRankText = Text(go, "LeadersCurrentRank");
		dialog.CurrentScoreText = Text(go, "LeadersCurrentScore");
		dialog.LastRankText = Text(go, "LeadersLastRank");
		dialog.LastScoreText = Text(go, "LeadersLastScore");
	}

	static void AddWeeklyLeaders(UnityEngine.SceneManagement.Scene scene, LoadSceneMode mode)
	{
		if (!Lobbies.Contains(scene.name))
		{
			return;
		}
		GameObject go = new GameObject("WeeklyLeaders");
		go.SetActive(false);
		go.AddComponent<WeeklyLeadersLobbyLogic>();
		FillAll(go);
		go.SetActive(true);
	}
}
