// The events' part of the start: the prefabs of the game events, offers and messages that need more than Fill gives
// them. Their buttons carry names of their own (as in the editor), so that `click` finds them beside other dialogs'.
using System;
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterEvents()
	{
		Resource("DialogPrefabs/GameEventDialog", GameEventDialog, typeof(GameEventDialog));
		Resource("DialogPrefabs/GameEventDialog_1", GameEventDialog, typeof(GameEventDialog));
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
}
