// The progression's part of the start: what the challenges, achievements and rocket cards look up in the scenes.
using System;
using System.Linq;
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
		});
		NamedButtons("RocketCard_FTUE", "FTUE", typeof(RocketCardFTUEDialog));
		NamedButtons("RocketCard_GrantCards", "Grant", typeof(RocketCardGrantDialog));
		NamedButtons("RocketCard_Album", "Album", typeof(RocketCardAlbumDialog));
		NamedButtons("RocketCard_Complete", "Complete", typeof(RocketCardCompletionDialog));
		SceneManager.sceneLoaded -= AddLobbyRocketCards;
		SceneManager.sceneLoaded += AddLobbyRocketCards;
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
		if (Lobbies.Contains(scene.name))
		{
			GameObject lobby = new GameObject("RocketCards");
			lobby.SetActive(false);
			lobby.AddComponent<RocketCardLobbyLogic>().RocketCardButton = Button(lobby, "RocketCardButton");
			lobby.SetActive(true);
		}
	}
}
