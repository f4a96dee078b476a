/*
 * Keeps the dated scratcher events parsed from a config dictionary and acts on whichever one is
 * running now. It selects that event's scratcher, grants its free tickets at most once per 24
 * hours, and queues dialogs about it. ParseScratcherEvents must run first. ScratcherManager's list
 * must already be parsed for selection and display names; without a match, the raw scratcher key
 * is used as the name. Grant and dialog stamps are stored as user dates keyed by the event's key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;

public class ScratcherEventManager
{
	public class ScratcherEvent
	{
		public string Key { get; set; }
		public string Scratcher { get; set; }
		public DateTime StartTime { get; set; }
		public DateTime EndTime { get; set; }
		public int FreeGrants { get; set; }
	}

	private static ScratcherEventManager instance;

	public static ScratcherEventManager Instance
	{
		get { return instance ?? (instance = new ScratcherEventManager()); }
	}

	private List<ScratcherEvent> m_events = new List<ScratcherEvent>();

	public ScratcherEvent ActiveEvent
	{
		// Takes the first event in list order whose window holds the current time (start
		// inclusive, end exclusive), so when events overlap the earlier entry wins.
		get { return m_events.FirstOrDefault(e => e.StartTime <= DateTime.UtcNow && DateTime.UtcNow < e.EndTime); }
	}

	public void ParseScratcherEvents(Dictionary<string, object> config)
	{
		// The list is replaced on every call, so a config without "Events" leaves no events at
		// all.
		m_events = new List<ScratcherEvent>();
		if (config == null || !config.ContainsKey("Events"))
		{
			return;
		}
		// Entries that aren't dictionaries are skipped. Key, Scratcher, Start and End must be
		// present; a missing one throws KeyNotFoundException.
		foreach (Dictionary<string, object> entry in (config["Events"] as List<object>).OfType<Dictionary<string, object>>())
		{
			m_events.Add(new ScratcherEvent
			{
				Key = entry["Key"] as string,
				Scratcher = entry["Scratcher"] as string,
				StartTime = Convert.ToDateTime(entry["Start"]).ToUniversalTime(),
				EndTime = Convert.ToDateTime(entry["End"]).ToUniversalTime(),
				FreeGrants = entry.ContainsKey("FreeGrants") ? Convert.ToInt32(entry["FreeGrants"]) : 0
			});
		}
	}

	public void CheckForFreeGrants()
	{
		ScratcherEvent active = ActiveEvent;
		if (active == null)
		{
			return;
		}
		ScratcherManager.Scratcher scratcher = ScratcherManager.Instance.Scratchers.FirstOrDefault(s => s.Key == active.Scratcher);
		if (scratcher != null)
		{
			// The selection changes even when no grant is due.
			ScratcherManager.Instance.SelectedScratcher = scratcher;
		}
		User user = UserManager.Instance.User;
		string grantKey = "ScratcherFreeGrant_" + active.Key;
		DateTime? lastGrant = user.GetDate(grantKey);
		// This is a rolling 24-hour window, not a calendar day. Example: a grant at 20:00 allows
		// the next one from 20:00 the following day.
		if (active.FreeGrants <= 0 || (lastGrant != null && (DateTime.Now - lastGrant.Value).TotalDays < 1))
		{
			return;
		}
		// Tickets go to the resource "Scratcher_" plus the event's scratcher key.
		user.UpdateResource(new Resource { Name = "Scratcher_" + active.Scratcher, Count = active.FreeGrants });
		user.SetDate(grantKey, DateTime.Now);
		// Saving here makes the grant stamp persist, which prevents a second grant after a
		// restart.
		UserManager.Instance.Save();
	}

	// The event dialog: the player's tickets of the event's scratcher.
	public void OpenEventDialog()
	{
		ScratcherEvent active = ActiveEvent;
		if (active != null)
		{
			// {0:N0} adds group separators, so 1234 tickets shows as "1,234".
			ShowDialog("ScratcherEventDialog", active, string.Format("You have {0:N0} {1} tickets.", UserManager.Instance.User.GetResource("Scratcher_" + active.Scratcher).Count, ScratcherName(active)));
		}
	}

	// The intro dialog: the event's free tickets and its end.
	public void OpenIntroDialog()
	{
		ScratcherEvent active = ActiveEvent;
		if (active != null)
		{
			// Records when the intro was shown, under a key specific to the event.
			UserManager.Instance.User.SetDate("ScratcherEventDialogCooldown_" + active.Key, DateTime.Now);
			// The end time is stored in UTC and turned back into local time for display.
			ShowDialog("ScratcherIntroDialog", active, string.Format("{0} free {1} tickets every day until {2:MM/dd/yyyy}!", active.FreeGrants, ScratcherName(active), active.EndTime.ToLocalTime()));
		}
	}

	private string ScratcherName(ScratcherEvent active)
	{
		ScratcherManager.Scratcher scratcher = ScratcherManager.Instance.Scratchers.FirstOrDefault(s => s.Key == active.Scratcher);
		// Falls back to the raw key when no configured scratcher matches.
		return scratcher != null ? scratcher.Name : active.Scratcher;
	}

	// Each dialog is a generic dialog: the scratcher's name, the text, and its buttons that close it.
	private void ShowDialog(string prefabName, ScratcherEvent active, string text)
	{
		// Without a UILogic in the scene, no dialog is created.
		UILogic ui = UnityEngine.Object.FindObjectOfType<UILogic>();
		if (ui == null)
		{
			return;
		}
		GenericDialog dialog = ui.DialogManager.CreateDialog<GenericDialog>(prefabName, "DialogPrefabs/");
		if (dialog != null)
		{
			dialog.Init(ScratcherName(active), text, null, true);
			ui.DialogManager.Queue(dialog);
		}
	}
}
