/*
 * Singleton that picks the active sweepstakes, which is the first event in the list that is active
 * at local DateTime.Now, and ties user state to it. Entries earned from purchases are stored as a
 * per-event user resource, and intro and email-rejection choices are stored as user flags. Intro
 * flags are kept per event key, but one email-rejection flag is shared by all events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;

public class SweepstakesMananger
{
	private const string EmailRejectedFlag = "SweepstakesEmailRejected";
	private static SweepstakesMananger instance;

	public static SweepstakesMananger Instance
	{
		get { return instance ?? (instance = new SweepstakesMananger()); }
	}

	public List<SweepstakesEvent> Sweepstakes = new List<SweepstakesEvent>();

	public SweepstakesEvent GetActiveSweepstakesOrNull()
	{
		return Sweepstakes.FirstOrDefault(s => s.IsActive(DateTime.Now));
	}

	public int GetSweepstakesEntriesForPrice(double price)
	{
		SweepstakesEvent active = GetActiveSweepstakesOrNull();
		// Price is divided by 100 and multiplied by EntriesPerDollar, then floored; for example,
		// 499 at 2 per dollar gives floor(9.98) = 9 entries.
		return active != null ? (int)Math.Floor(price / 100d * active.EntriesPerDollar) : 0;
	}

	public int GetActiveSweepstakesCount()
	{
		SweepstakesEvent active = GetActiveSweepstakesOrNull();
		// Reads the count of the per-event resource that LogPurchase updates.
		return active != null ? (int)UserManager.Instance.User.GetResource(EntriesResource(active)).Count : 0;
	}

	public void LogPurchase(double price)
	{
		SweepstakesEvent active = GetActiveSweepstakesOrNull();
		int entries = GetSweepstakesEntriesForPrice(price);
		if (active != null && entries > 0)
		{
			UserManager.Instance.User.UpdateResource(new Resource { Name = EntriesResource(active), Count = entries });
			StatsManager.Instance.LogEvent("sweepstakesEntries", new Dictionary<string, object> { { "key", active.Key }, { "entries", entries } });
		}
	}

	public void SeenIntro()
	{
		SweepstakesEvent active = GetActiveSweepstakesOrNull();
		if (active != null)
		{
			UserManager.Instance.User.SetFlag(IntroFlag(active));
		}
	}

	public bool ShouldShowIntoDialog()
	{
		SweepstakesEvent active = GetActiveSweepstakesOrNull();
		return active != null && !UserManager.Instance.User.HasFlag(IntroFlag(active));
	}

	public bool ShouldShowEmailDialog()
	{
		User user = UserManager.Instance.User;
		return GetActiveSweepstakesOrNull() != null && string.IsNullOrEmpty(user.Stats.RegisteredEmail) && !user.HasFlag(EmailRejectedFlag);
	}

	public void RejectEmailCollectionDialog()
	{
		UserManager.Instance.User.SetFlag(EmailRejectedFlag);
	}

	public List<SweepstakesIncentive> ActiveEventIncentives()
	{
		List<SweepstakesIncentive> incentives = new List<SweepstakesIncentive>();
		// Every event that has not yet ended, including ones not yet started, gets a new
		// incentive, which is also added to the user's pending incentives.
		foreach (SweepstakesEvent sweepstakes in Sweepstakes.Where(s => s.EndDate > DateTime.Now))
		{
			SweepstakesIncentive incentive = new SweepstakesIncentive(sweepstakes);
			UserManager.Instance.User.PendingIncentives.Add(incentive);
			incentives.Add(incentive);
		}
		return incentives;
	}

	/// <summary>
	/// Resource and flag names embed the event key, so each event's entries and intro state stay
	/// separate.
	/// </summary>
	private static string EntriesResource(SweepstakesEvent sweepstakes)
	{
		return "Sweepstakes_" + sweepstakes.Key + "_Entries";
	}

	private static string IntroFlag(SweepstakesEvent sweepstakes)
	{
		return "SweepstakesIntroSeen_" + sweepstakes.Key;
	}
}
