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
		Resource("DialogPrefabs/GameEventDialog", GameEventDialog, typeof(GameEventDialog));
		Resource("DialogPrefabs/GameEventDialog_1", GameEventDialog, typeof(GameEventDialog));
		Scene("PreLobby", PreLobbyWithPush);
		Resource("DialogPrefabs/CRMDialog", InterventionDialog, typeof(InterventionDialog));
		Resource("DialogPrefabs/EmailRequest", EmailRequest, typeof(EmailRequest));
		Resource("DialogPrefabs/NPSDialog", NPSDialog, typeof(NPSDialog));
		SceneManager.sceneLoaded -= AddTournamentCards;
		SceneManager.sceneLoaded += AddTournamentCards;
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
