// The lobby's part of the start: the prefabs of the lobby and its menu that need more than Fill gives them.
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterLobby()
	{
		Resource("DialogPrefabs/DailyBonusDialog", DailyBonus, typeof(DailyBonusDialog));
	}

	// The daily bonus dialog: a day sprite with its text for each of the five days of the streak, and its collect button.
	static void DailyBonus(GameObject go)
	{
		DailyBonusDialog dialog = go.GetComponent<DailyBonusDialog>();
		dialog.DaySprites = new System.Collections.Generic.List<tk2dSprite>();
		dialog.DayText = new System.Collections.Generic.List<tk2dTextMesh>();
		for (int i = 1; i <= 5; i++)
		{
			tk2dSprite day = Part<tk2dSprite>(go, "Day" + i);
			dialog.DaySprites.Add(day);
			dialog.DayText.Add(Text(day.gameObject, "DayText", "Day " + i));
		}
		dialog.CollectButton = Button(go, "CollectButton");
	}
}
