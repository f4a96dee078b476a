// The events' part of the start: the prefabs of the game events, offers and messages that need more than Fill gives
// them. Their buttons carry names of their own (as in the editor), so that `click` finds them beside other dialogs'.
using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterEvents()
	{
		Resource("DialogPrefabs/GameEventDialog", GameEventDialog, typeof(GameEventDialog));
		Resource("DialogPrefabs/GameEventDialog_1", GameEventDialog, typeof(GameEventDialog));
		Scene("PreLobby", PreLobbyWithPush);
		Resource("DialogPrefabs/CRMDialog", InterventionDialog, typeof(InterventionDialog));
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
}
