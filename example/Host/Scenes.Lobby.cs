// The lobby's part of the start: the prefabs of the lobby and its menu that need more than Fill gives them, and the
// lobby's machine carousel (its scroll area, paged by its banners' spacing, and the banner the player clicks).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterLobby()
	{
		Resource("DialogPrefabs/DailyBonusDialog", DailyBonus, typeof(DailyBonusDialog));
		Resource("DialogPrefabs/MenuDialog", Menu, typeof(MenuDialog));
		// The dialogs' buttons named apart from those of the same names on the persisted UI; the scratcher event's dialogs
		// are generic dialogs.
		foreach (string generic in new[] { "GenericDialog", "ScratcherIntroDialog", "ScratcherEventDialog" })
		{
			Resource("DialogPrefabs/" + generic, go =>
			{
				FillAll(go);
				go.GetComponent<GenericDialog>().XButton.name = "DialogXButton";
				go.GetComponent<GenericDialog>().ActionButton.name = "DialogOkButton";
			}, typeof(GenericDialog));
		}
		Resource("DialogPrefabs/MachineLockDialog", go =>
		{
			FillAll(go);
			go.GetComponent<MachineLockDialog>().ActionButton.name = "LockOkButton";
		}, typeof(MachineLockDialog));
		Resource("DialogPrefabs/TermsOfService", go =>
		{
			FillAll(go);
			go.GetComponent<TermsOfServiceDialog>().CloseButton.name = "TermsCloseButton";
		}, typeof(TermsOfServiceDialog));
		Resource("DialogPrefabs/SpinStatsDialog", SpinStats, typeof(SpinStatsDialog));
		Resource("CarouselPrefabs/MachineBanner", null, typeof(MachineCarouselLogic), typeof(tk2dSprite));
		Resource("CarouselPrefabs/VIPBanner", null, typeof(VIPCarouselLogic), typeof(tk2dSprite));
		foreach (string lobby in Lobbies)
		{
			Scene(lobby, () =>
			{
				Lobby();
				Carousel(s_Roots.Select(r => r.GetComponent<LobbyOrthoLogic>()).First(l => l != null));
			});
		}
	}

	// The daily bonus dialog: a day sprite with its text for each of the five days of the streak, and its collect button.
	static void DailyBonus(GameObject go)
	{
		DailyBonusDialog dialog = go.GetComponent<DailyBonusDialog>();
		dialog.DaySprites = new List<tk2dSprite>();
		dialog.DayText = new List<tk2dTextMesh>();
		for (int i = 1; i <= 5; i++)
		{
			tk2dSprite day = Part<tk2dSprite>(go, "Day" + i);
			dialog.DaySprites.Add(day);
			dialog.DayText.Add(Text(day.gameObject, "DayText", "Day " + i));
		}
		dialog.CollectButton = Button(go, "CollectButton");
	}

	// The menu: its rows in their order from the top (the dialog shows those of the lobby or of the machine), each row's
	// on/off buttons inside it, and a close button named apart from the other dialogs' close buttons.
	static void Menu(GameObject go)
	{
		FillAll(go);
		MenuDialog menu = go.GetComponent<MenuDialog>();
		menu.CloseButton.name = "MenuCloseButton";
		foreach (tk2dUIItem[] row in new[] { new[] { menu.QuickTournamentRow, menu.QuickTournamentOn, menu.QuickTournamentOff }, new[] { menu.QuickSpinRow, menu.QuickSpinOnButton, menu.QuickSpinOffButton }, new[] { menu.AutoDownloadRow, menu.AutoDownloadOnButton, menu.AutoDownloadOffButton }, new[] { menu.FavoritesRow, menu.AddToFavoritesRow, menu.RemoveFromFavoritesRow } })
		{
			row[1].transform.SetParent(row[0].transform, false);
			row[2].transform.SetParent(row[0].transform, false);
		}
		menu.MenuRows = new List<tk2dUIItem> { menu.MapButton, menu.PurchaseButton, menu.HelpButton, menu.SupportButton, menu.QuickTournamentRow, menu.QuickSpinRow, menu.AutoDownloadRow, menu.FavoritesRow, menu.TOSButton, menu.MarqueeButton };
	}

	// The spin-stats dialog: a place for each symbol of the hourly machine, each taking a container of the symbol's name
	// and winnings, the total and the collect button.
	static void SpinStats(GameObject go)
	{
		SpinStatsDialog dialog = go.GetComponent<SpinStatsDialog>();
		dialog.Containers = Enumerable.Range(1, 5).Select(i => Child(go, "Stats" + i).transform).ToArray();
		dialog.StatsContainerPrefab = Prefab("StatsContainer", cell =>
		{
			SpinStatsContainer c = cell.GetComponent<SpinStatsContainer>();
			c.SymbolName = Text(cell, "SymbolName");
			c.SymbolWinnings = Text(cell, "SymbolWinnings");
		}, typeof(SpinStatsContainer));
		dialog.TotalAmountText = Text(go, "TotalAmountText");
		dialog.CollectButton = Button(go, "StatsCollectButton");
	}

	// The lobby's carousel: its banners in a scroll area paged by their spacing, under the area the player clicks.
	static void Carousel(LobbyOrthoLogic lobby)
	{
		LobbyCarousel carousel = Part<LobbyCarousel>(lobby.gameObject, "Carousel");
		carousel.ScrollArea = Part<tk2dUIScrollableArea>(carousel.gameObject, "CarouselScroll");
		carousel.ScrollArea.scrollAxes = tk2dUIScrollableArea.Axes.XAxis;
		carousel.ScrollArea.contentContainer = Child(carousel.ScrollArea.gameObject, "Banners");
		carousel.ScrollArea.PageSize = carousel.Spacing;
		carousel.ClickableArea = Button(carousel.gameObject, "CarouselBanner");
		lobby.Carousel = carousel;
	}
}
