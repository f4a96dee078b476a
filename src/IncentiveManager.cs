/*
 * Turns deep links and scheduled local notifications into player rewards, and keeps the user's
 * pending incentive lists up to date. A link id arrives from a stored deferred link or from the
 * Facebook app-link callbacks. It is parsed, checked against this session and the user's collected
 * ids, queued as a LinkIncentive, and claimed on the server one at a time. The response then
 * grants a resource or applies experiment overrides. Timed incentives are each built with their
 * notification; the Flush methods cancel and remove a type before the FlushAndCreate methods add a
 * new one, and CollectRewards pays out those whose time window is open. Init must run before any
 * method that reads User.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Engine;
using UnityEngine;
using Talvirio.Api;
using Talvirio.Api.Parameters;
using Talvirio.Api.Responses;

using Facebook.Unity;

#pragma	warning	disable	168 // variable declared but not used.
#pragma	warning	disable	219 // variable assigned but not used.
#pragma	warning	disable	414 // variable assigned but not used.

/// <summary>
/// Lazy singleton reached through Instance; every list it edits belongs to the User passed to Init.
/// </summary>
class IncentiveManager
{
	/// <summary>
	/// Created on first read of Instance and kept for the rest of the process.
	/// </summary>
	private static IncentiveManager instance = null;

	/// <summary>
	/// Candidate triggered notifications, filtered by GetTriggeredNotifications.
	/// </summary>
	public List<NotificationConfig> NotificationConfigs = new List<NotificationConfig>();

	/// <summary>
	/// Checked first by CheckAppLink; when set, it stops the Facebook lookups for that call.
	/// </summary>
	public static string DefferedAppLink;

	private User User;
	/// <summary>
	/// Link ids with a server claim outstanding; CollectLinkRewards skips them so one id is never
	/// claimed twice at once.
	/// </summary>
	private readonly HashSet<string> m_inFlightRequests;
	/// <summary>
	/// Link ids already handled in this process run; a link seen again from a second source is
	/// ignored.
	/// </summary>
	private readonly HashSet<string> m_linksSeenThisSession;

	private const string DefaultSuccessText = "";
	/// <summary>
	/// Shown by the not_valid branch when the server sends no text of its own.
	/// </summary>
	private const string DefaultFailureText = "Sorry! This reward has already been claimed.";

	private IncentiveManager()
	{
		m_inFlightRequests = new HashSet<string>();
		m_linksSeenThisSession = new HashSet<string>();
	}

	public static IncentiveManager Instance
	{
		// The first read creates the instance; later reads return the same object.
		get { return instance ?? (instance = new IncentiveManager()); }
	}

	public void Init(User user)
	{
		User = user;

		// A user loaded without the list gets an empty one, so later code can call Find, Exists
		// and Remove on it without null checks.
		if (user.PendingLinkIncentives == null)
		{
			user.PendingLinkIncentives = new List<LinkIncentive>();
		}
	}

	public void CheckAppLink()
	{
		// Claims queued in earlier sessions are retried before any new link is read.
		CollectLinkRewards();

		if (!string.IsNullOrEmpty(DefferedAppLink))
		{
			// The stored link is used instead of asking Facebook, and nothing is requested from it
			// on this call.
			ParseApplinkUrlReward(DefferedAppLink);
			return;
		}
		
		// Both lookups report to ProcessAppLink; if both return the same link id,
		// CreateAndFlushDailyLinkRewards drops the second one through the session set.
		FB.GetAppLink(ProcessAppLink);
		FB.Mobile.FetchDeferredAppLinkData(ProcessAppLink);
	}

	private void ProcessAppLink(IAppLinkResult result)
	{
		if (result == null)
		{
			Debug.LogError("Null response when looking for Deeplink.");
			return;
		}
		if (!string.IsNullOrEmpty(result.Error))
		{
			Debug.LogError(result.Error);
			return;
		}
		
		// Url is preferred; TargetUrl is the fallback when Url is empty.
		string url = string.IsNullOrEmpty(result.Url) ? result.TargetUrl : result.Url;
		if (string.IsNullOrEmpty(url))
		{
			return;
		}
		ParseApplinkUrlReward(url);
	}

	private void ParseApplinkUrlReward(string url)
	{
		try
		{
			// The Uri constructor throws on text that is not an absolute URI; the catch below
			// handles that.
			var uri = new Uri(url);

			if (url == ("mockurl://testing.url")) //Only for testing
			{
				Debug.Log("Testing URL detected");
			}
			// True first time install / deeplink userID
			else if (string.Equals(uri.Scheme, PlatformConstants.LINK_SCHEME, StringComparison.CurrentCultureIgnoreCase))
			{
				// e.g. {LINK_SCHEME}://LinkId/{LINK_ID}
				var urlPath = url.Substring(PlatformConstants.LINK_SCHEME.Length + "://".Length);
				// For a path of "LinkId/abc?x=1" this gives ["LinkId", "abc?x=1"], and the first
				// part is compared in lower case.
				var queryParts = urlPath.Split('/');
				var linkIdPart = queryParts[0].ToLower();
				if (queryParts.Length >= 2)
				{
					if (linkIdPart == "linkid" && !string.IsNullOrEmpty(queryParts[1]))
					{
						// Cuts a trailing query off the id, so "abc?x=1" gives parts[0] "abc",
						// which becomes the link id.
						var parts = queryParts[1].Split('?');
						if (parts.Length >= 1 && !string.IsNullOrEmpty(parts[0]))
						{
							CreateAndFlushDailyLinkRewards(parts[0]);
						}
						else
						{
							Debug.LogError("Malformed DeepLink 0: " + url);
						}
					}
					else
					{
						Debug.LogError("Malformed DeepLink 1: " + url);
					}
				}
				else
				{
					Debug.LogError("Malformed DeepLink 2: " + url);
				}
			}
			else // Fallback other support formats
			{
				// e.g. a query string containing linkid={LINK_ID}
				var idx = uri.Query.IndexOf("linkid=", StringComparison.OrdinalIgnoreCase);
				if (idx != -1)
				{
					idx += "linkid=".Length;
					// When no '&' follows, IndexOf returns -1 and len is negative, so the rest of
					// the query is taken; for "?linkid=abc&foo=1" the token is "abc".
					var len = uri.Query.IndexOf("&", idx, StringComparison.Ordinal) - idx;
					var linkToken = (len > 0 ? uri.Query.Substring(idx, len) : uri.Query.Substring(idx));
					if (!string.IsNullOrEmpty(linkToken))
					{
						Instance.CreateAndFlushDailyLinkRewards(linkToken);
					}
					else
					{
						Debug.LogError("Malformed DeepLink 3: " + url);
					}
				}
				else
				{
					Debug.LogError("Malformed DeepLink 4: " + url);
				}
			}
		}
		catch (System.Exception)
		{
			if (string.IsNullOrEmpty(url))
			{
				Debug.LogError("Malformed DeepLink 5: " + url);
			}
			else
			{
				Debug.LogError("An error occurred when parsing the Deeplink");
				return;
			}
		}
	}

	public void CollectLinkRewards()
	{
		// Loops only to skip incentives already collected on this device; at most one server claim
		// is sent per call.
		while (PersistedLogicManager.Instance != null && User != null && User.PendingLinkIncentives != null)
		{
			// Get a new one to claim
			var incentive = User.PendingLinkIncentives.FirstOrDefault(p => !p.Collected && !m_inFlightRequests.Contains(p.LinkId));

			if (incentive == null)
			{
				return;
			}

			// A link id already in CollectedIncentives is dropped locally with a dialog, and no
			// request is sent.
			if (User.CollectedIncentives.Contains(incentive.LinkId))
			{
				User.PendingLinkIncentives.Remove(incentive);
				// Handled locally, no server dispatch needed
				var ui = PersistedLogicManager.Instance.UI;
				ui.ShowGenericDialog(string.Empty, "Sorry, you've already claimed this reward.");

				// If we have more to collect, loop back around
				if (User.PendingLinkIncentives.Count > 0)
				{
					continue;
				}
				return;
			}

			// Each callback captures this incentive, so the result is applied to the entry that
			// was claimed.
			var handler = new TalvirioHandler(
				// OnSuccess callback
				response => OnRequestSuccess(response, incentive), 
				// OnFailure callback
				error => OnRequestError(@"error", incentive.LinkId), 
				// OnTimeout callback
				error => OnRequestError(@"timeout", incentive.LinkId));

			// Marked in flight before the request, so a re-entrant call to this method picks a
			// different entry.
			m_inFlightRequests.Add(incentive.LinkId);
			TalvirioCore.Api.ClaimIncentive(incentive.LinkId, handler);
			// Only one claim is sent; the next pending entry waits for a later call to this
			// method.
			break;
		}
	}

	private void OnRequestSuccess(ITalvirioResponse response, LinkIncentive incentive)
	{
		if (!(response is ClaimIncentiveResponse))
		{
			Debug.LogError(@"Unrecognized response to DeviceRegister: " + response.GetType());
			return;
		}
		
		// Marked collected before the reward is applied; FlushDailyLinkRewards removes it later.
		incentive.Collected = true;
		var result = (ClaimIncentiveResponse)response;

		ProcessLinkReward(result, incentive.LinkId);

		// Frees the id only after the reward is processed.
		RemoveInFlightRequest(incentive.LinkId);
	}

	/// <summary>
	/// Timeouts and failures both log a deepLink event with the given status and free the id; the
	/// incentive stays pending and uncollected, so a later CollectLinkRewards can claim it again.
	/// </summary>
	private void OnRequestError(string reason, string linkId)
	{
		StatsManager.Instance.LogEvent("deepLink", new Dictionary<string, object>()
		{
			{ "talvirioStatus", reason },
			{ "linkApp", PlatformConstants.LINK_SCHEME },
            { "linkHost", "LinkId" },
            { "linkId", linkId }
		});

		RemoveInFlightRequest(linkId);
	}

	/// <summary>
	/// Safe to call for an id that is not in flight.
	/// </summary>
	private void RemoveInFlightRequest(string linkId)
	{
		if (m_inFlightRequests.Contains(linkId))
		{
			m_inFlightRequests.Remove(linkId);
		}
	}

	protected void ProcessLinkReward(ClaimIncentiveResponse result, string linkId)
	{
		// The server's Response string selects the branch: "success", "not_valid", or any other
		// value, which only logs.
		switch (result.Response)
		{
            case "success":
            {
                // Experiment override from deeplink?
                if (!string.IsNullOrEmpty(result.ExperimentNames) && !string.IsNullOrEmpty(result.ExperimentValues))
				{
					// Spaces are removed before splitting, so "a, b" and "1, 2" pair a with 1 and
					// b with 2 by position.
					var experimentNames = result.ExperimentNames.Replace(" ", string.Empty).Split(','); // remove all spaces
					var experimentValues = result.ExperimentValues.Replace(" ", string.Empty).Split(',');
                    // Lists of unequal length apply no overrides at all.
                    if (experimentNames.Length == experimentValues.Length)
                    {
                        for(var i=0; i<experimentNames.Length; ++i)
                        {
                            UserManager.Instance.SetExperimentOverrideAdmin(experimentNames[i], Convert.ToInt32(experimentValues[i]));
                        }

                        StatsManager.Instance.LogEvent("deepLinkExperimentOverride", new Dictionary<string, object>()
                        {
                            {"linkApp", PlatformConstants.LINK_SCHEME},
                            {"linkHost", "LinkId"},
                            {"linkId", linkId},
                            {"experimentNames", result.ExperimentNames},
                            {"experimentValues", result.ExperimentValues}
                        });
                    }
                    else
                    {
                        Debug.LogWarning("Experiment Deeplink has mismatched names / values!");
                    }
                }
                else
                {
                    // Build reward claim here based on response
                    Resource reward = new Resource
                    {
                        Name = result.RewardResource,
                        Count = Convert.ToDouble(result.RewardAmount)
                    };

                    // A resource success grants RewardAmount of RewardResource, converted to a
                    // double.
                    User.UpdateResource(reward);

                    StatsManager.Instance.LogEvent("deepLink", new Dictionary<string, object>()
                    {
                        {"talvirioStatus", "success"},
                        {"linkApp", PlatformConstants.LINK_SCHEME},
                        {"linkHost", "LinkId"},
                        {"linkId", linkId},
                        {"parseRewardAmount", reward.Count},
                        {"parseRewardResource", reward.Name}
                    });

                    if (reward.Name == "Credits")
                    {
                        // Only credit rewards feed the heartbeat inflow stats.
                        StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "DeepLink", reward.Count);
                    }

                    // Recording the id here makes later links with the same id end at the
                    // already-claimed dialog.
                    User.CollectedIncentives.Add(linkId);
                }

                if (PersistedLogicManager.Instance != null && PersistedLogicManager.Instance.UI != null)
                {
                    var ui = PersistedLogicManager.Instance.UI;
                    var successText = !string.IsNullOrEmpty(result.Text) ? result.Text : DefaultSuccessText;
                    // Runs when the dialog closes and refreshes the slot machine's credit and
                    // experience display with the new totals.
                    Action done = () =>
                    {
                        if (ui != null && ui.CurrentSlotMachineUI != null)
                        {
                            ui.CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits);
                            ui.CurrentSlotMachineUI.UpdateExp(UserManager.Instance.User.Exp, false);
                        }
                    };
                    ui.ShowGenericDialog("Congratulations!", successText, done);
                }
                break;
            }
            case "not_valid":
			{
				StatsManager.Instance.LogEvent("deepLink", new Dictionary<string, object>()
				{
					{ "talvirioStatus", "failure" },
					{ "linkApp", PlatformConstants.LINK_SCHEME },
					{ "linkHost", "LinkId" },
					{ "linkId", linkId }
				});

				// The failure dialog is shown only when the UI exists.
				if (PersistedLogicManager.Instance != null && PersistedLogicManager.Instance.UI != null)
				{
					var ui = PersistedLogicManager.Instance.UI;
					var failureText = !string.IsNullOrEmpty(result.Text) ? result.Text : DefaultFailureText;
					ui.ShowGenericDialog(string.Empty, failureText);
				}
				break;
			}
		    default:
			{
				Debug.LogError("No reward found for id: " + linkId);
				break;
			}
		}
	}

	/// <summary>
	/// Removes link incentives marked collected; uncollected ones, including those in flight, stay.
	/// </summary>
	public void FlushDailyLinkRewards()
	{
		// Clear out anything that has been collected
		var collected = User.PendingLinkIncentives.FindAll(i => i.Collected);

		foreach (var incentive in collected)
		{
			User.PendingLinkIncentives.Remove(incentive);
		}
	}

	public void CreateAndFlushDailyLinkRewards(string linkId)
	{
		// The session set stops the same id from being queued twice in one run, even after it has
		// been flushed.
		if (m_linksSeenThisSession.Contains(linkId))
		{
			return;
		}

		m_linksSeenThisSession.Add(linkId);

		// Collected entries are cleared first, so the Exists check below only sees live entries.
		FlushDailyLinkRewards();

		// If not already handling this one
		if (User.PendingLinkIncentives.Exists(linkIncentive => linkIncentive.LinkId == linkId))
		{
			return;
		}

		// See if this device collected this link before
		if (User.CollectedIncentives.Contains(linkId))
		{
			StatsManager.Instance.LogEvent("deepLink", new Dictionary<string, object>()
			{
				{ "talvirioStatus", "alreadyCollected" },
				{ "linkApp", PlatformConstants.LINK_SCHEME },
				{ "linkHost", "LinkId" },
				{ "linkId", linkId }
			});

			// Handled locally, no server dispatch needed
			var ui = PersistedLogicManager.Instance.UI;
			ui.ShowGenericDialog(string.Empty, "Sorry, you've already claimed this reward.");
			return;
		}

		// Build new incentive, init with player stats
		var daily = new LinkIncentive()
		{
			DaysSinceLastPlayed = User.Stats.LastPlayed.HasValue ? (int)(DateTime.UtcNow - User.Stats.LastPlayed.Value).TotalDays : 0,
			DaysTenure = User.Stats.InstallDate.HasValue ? (int)(DateTime.UtcNow - User.Stats.InstallDate.Value).TotalDays : 0,
			LinkId = linkId,
			PayerStatus = User.Stats.PayerStatus,
		};

		// The new entry is claimed at once by the call below, unless another entry comes before it
		// in the list.
		User.PendingLinkIncentives.Add(daily);

		CollectLinkRewards();
	}

    public List<Incentive> CollectRewards()
    {
        var collected = new List<Incentive>();

        // Each incentive falls in one of three cases: it pays out if its target time has passed
        // and its expiry has not; it is marked collected without a reward if it has expired;
        // otherwise it stays.
        foreach (var i in User.PendingIncentives)
        {
            if (!i.Collected && i.TargetTime < DateTime.UtcNow && i.ExpireTime > DateTime.UtcNow)
            {
                i.Collected = true;

                if (i is ConfiguredIncentive)
                {
                    var incentive = i as ConfiguredIncentive;
                    // A claim within five minutes after the target time is logged as engagement
                    // with the notification.
                    if (i.TargetTime + TimeSpan.FromMinutes(5.0) >= DateTime.UtcNow)
                    {
                        StatsManager.Instance.LogEvent("notifEngaged", new Dictionary<string, object>()
                        {
                            { "notifName", "LN_" + incentive.Name }
                        });
                    }
                }

                if (i.Reward != null)
                {
                    // All reward resources are granted; only the credit entries are logged as
                    // inflow.
                    User.UpdateResources(i.Reward);
                    foreach (var res in i.Reward)
                    {
                        if (res.Name == "Credits")
                        {
                            if (i is ConfiguredIncentive)
                            {
                                var incentive = i as ConfiguredIncentive;
                                StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "LN_" + incentive.Name, res.Count);
                            }
                            else
                            {
                                StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "Incentive", res.Count);
                            }
                        }
                    }
                }

                collected.Add(i);
            }
            else if (i.ExpireTime < DateTime.UtcNow)
            {
                i.Collected = true;
            }
        }

        // Paid and expired incentives are removed together after the loop, so the foreach never
        // edits the list it is walking.
        User.PendingIncentives.RemoveAll(i => i.Collected == true);

        if (collected.Count > 0)
        {
            StatsManager.Instance.LogEvent("Incentives_CollectedRewards", new Dictionary<string, object>()
            {
                { "Count", collected.Count.ToString() }
            }, false, 0L, true);
        }

        return collected;
    }

	public void RefreshIncentives()
	{
		// Every scheduled notification is cancelled first; each pending incentive then schedules
		// its own again through Refresh.
		Notif.ClearAllNotifs();
        foreach(var i in User.PendingIncentives)
        {
            i.Refresh();
        }
	}

	/// <summary>
	/// A one-time reset: if the user lacks the IncentivesCleaned flag, it clears every pending
	/// incentive, sets the flag and saves, so it never runs again for that user.
	/// </summary>
	public void CheckCleanIncentives()
	{
		User user = UserManager.Instance.User;
		if (!user.HasFlag("IncentivesCleaned"))
		{
			StatsManager.Instance.LogEvent("Incentives_Cleaning", new Dictionary<string, object>()
            {
                { "Count", User.PendingIncentives.Count.ToString() }
            });

			foreach (Incentive i in User.PendingIncentives)
			{
				i.Collected = true;
				// Clear cancels each incentive's scheduled notification before the list is
				// emptied.
				i.Clear();
			}
			User.PendingIncentives.Clear();
			user.SetFlag("IncentivesCleaned");

			UserManager.Instance.Save(true);
		}
	}
		
	public void FlushDailyBonusIncentives()
	{
		// Every daily bonus incentive is removed, not only expired ones; FindAll returns a copy,
		// so removing inside the loop is allowed.
		var expiredBonuses = User.PendingIncentives.FindAll(i => i is DailyBonusCollectIncentive);

		foreach (Incentive idb in expiredBonuses)
		{
			idb.Clear();
			User.PendingIncentives.Remove(idb);
		}
	}

	/// <summary>
	/// Flushing first leaves one daily bonus incentive in the list after each call.
	/// </summary>
	public void FlushAndCreateDailyBonusIncentive()
	{
		FlushDailyBonusIncentives();
		var dbi = new DailyBonusCollectIncentive();
		dbi.Init();
		User.PendingIncentives.Add(dbi);
	}

	public void FlushWelcomeBackIncentives()
	{
		var expiredBonuses = User.PendingIncentives.FindAll(i => i is WelcomeBackBonusIncentive);

		foreach (Incentive exp in expiredBonuses)
		{
			exp.Clear();
			User.PendingIncentives.Remove(exp);
		}
	}

	/// <summary>
	/// Same replace pattern as the daily bonus; nextBonusAmount is only used in the notification
	/// text.
	/// </summary>
	public void FlushAndCreateWelcomeBackIncentive(int nextBonusAmount)
	{
		FlushWelcomeBackIncentives();
		var wb = new WelcomeBackBonusIncentive();
		wb.Init(nextBonusAmount);
		User.PendingIncentives.Add(wb);
	}

	public void FlushSaleIncentives()
	{
		var expiredBonuses = User.PendingIncentives.FindAll(i => i is SaleIncentive);

		foreach (Incentive i in expiredBonuses)
		{
			i.Clear();
			User.PendingIncentives.Remove(i);
		}
	}

	/// <summary>
	/// Replaces any pending sale incentive with a fresh one.
	/// </summary>
	public void FlushAndCreateSaleIncentive()
	{
		FlushSaleIncentives();
		var saleIn = new SaleIncentive();
		saleIn.Init();
		User.PendingIncentives.Add(saleIn);
	}

	public void FlushEventStartIncentives()
	{
		var expiredBonuses = User.PendingIncentives.FindAll(i => i is EventStartIncentive);

		foreach (Incentive i in expiredBonuses)
		{
			// Promotion start incentives are kept while plain event start incentives are removed.
			if (i is PromotionEventStartIncentive) // Don't clear out promo events, persist the older one
				continue;
			i.Clear();
			User.PendingIncentives.Remove(i);
		}
	}

	public void FlushAndCreateEventStartIncentive()
	{
		FlushEventStartIncentives();

		// One promotion start incentive is added for each scheduled promotion event, and at most
		// one plain one for the next event.
		List<PromotionEvent> promoEvent = GameEventManager.Instance.NextScheduledPromotionEvents;
		if (promoEvent != null && promoEvent.Count > 0)
		{
			foreach (PromotionEvent pe in promoEvent)
			{
				var evs = new PromotionEventStartIncentive(pe);
				evs.Init();
				User.PendingIncentives.Add(evs);
			}
		}
		if (GameEventManager.Instance.NextEvent != null)
		{
			var evs = new EventStartIncentive();
			evs.Init();
			User.PendingIncentives.Add(evs);
		}
	}

	public void FlushAndCreateSweepstakesIncentives()
	{
		FlushSweepstakesIncentives();

		List<SweepstakesIncentive> sweepstakesEvents = SweepstakesMananger.Instance.ActiveEventIncentives();
		if (sweepstakesEvents != null && sweepstakesEvents.Count > 0)
		{
			foreach (SweepstakesIncentive si in sweepstakesEvents)
			{
				// Init is called on each incentive the sweepstakes manager returns; none are added
				// to User.PendingIncentives here.
				si.Init();
			}
		}
	}

	public void FlushSweepstakesIncentives()
	{
		var expiredBonuses = User.PendingIncentives.FindAll(i => i is SweepstakesIncentive);

		foreach (Incentive i in expiredBonuses)
		{
			i.Clear();
			User.PendingIncentives.Remove(i);
		}
	}

	public void FlushAndCreateNoonIncentive()
	{
		var expiredBonuses = User.PendingIncentives.FindAll(i => i is NoonIncentive);

		foreach (Incentive i in expiredBonuses)
		{
			i.Clear();
			User.PendingIncentives.Remove(i);
		}

		// The incentive object from PlatformConstants is added by reference when it is set; no
		// copy is made.
		if (PlatformConstants.AfterNoonIncentive != null)
		{
			User.PendingIncentives.Add(PlatformConstants.AfterNoonIncentive);
		}
	}

	public void BuildInstallIncentives()
	{
		// Appends the retention incentives from PlatformConstants; each call adds them again.
		User.PendingIncentives.AddRange(PlatformConstants.RetentionIncentives);
	}

	/// <summary>
	/// Moves every notification-backed incentive earlier by time and saves the user.
	/// </summary>
	public void AdminShift(TimeSpan time)
	{
		foreach (Incentive i in User.PendingIncentives)
		{
			if (i is NotifIncentive)
			{
				NotifIncentive notifIncentive = i as NotifIncentive;

				// Normally we just shift it, but if it is in the past we have to shift it and give the reward now
				DateTime newNotif = notifIncentive.TargetTime - time;
				if (newNotif < DateTime.UtcNow)
				{
					newNotif = DateTime.UtcNow + TimeSpan.FromSeconds(5);
				}

				// ts is the actual move after that clamp, so expiry and cancel ranges shift by the
				// same amount as the target.
				TimeSpan ts = newNotif - notifIncentive.TargetTime;

				notifIncentive.ExpireTime += ts;

				notifIncentive.TargetTime = newNotif;

				// Kinda hacky, but adjust the fields we use to cancel the retention notification
				notifIncentive.Notif.TargetTime = newNotif;
				if (notifIncentive is RetentionIncentive)
				{
					(notifIncentive as RetentionIncentive).CancelRangeMin += ts;
					(notifIncentive as RetentionIncentive).CancelRangeMax += ts;
				}

				// Refresh fires the notification again at its new time.
				notifIncentive.Refresh();
			}
		}

		UserManager.Instance.Save(true);
	}

	/// <summary>
	/// Debug text with one line per pending incentive: the configured name or the type name, then
	/// the target and expiry times.
	/// </summary>
	public string BuildStateText()
	{
		StringBuilder sb = new StringBuilder();

		foreach (Incentive i in User.PendingIncentives)
		{
		    string count = (i is ConfiguredIncentive) ? (i as ConfiguredIncentive).Name : i.GetType().ToString();

		    sb.Append(count + " Target: " + i.TargetTime + " Expire: " + i.ExpireTime + "\r\n");
		}
		return sb.ToString();
	}

    /// <summary>
    /// Keeps configs whose trigger is of type T, whose trigger accepts triggerParams, and whose
    /// conditions all hold, in list order.
    /// </summary>
    public List<NotificationConfig> GetTriggeredNotifications<T, U>(U triggerParams) 
        where T : Trigger 
        where U : TriggerParams
    {
        List<NotificationConfig> notifs = new List<NotificationConfig>();

        foreach (NotificationConfig config in this.NotificationConfigs)
        {
            if (!(config.Trigger is T))
            {
                continue;
            }

            if (!config.Trigger.IsValid(triggerParams))
            {
                continue;
            }

		    if (!Condition.AreConditionsValid(config.Conditions))
		    {
			    continue;
		    }

            notifs.Add(config);
        }

        return notifs;
    }

    public void ScheduleTriggeredNotifications<T, U>(U triggerParams)
        where T : Trigger
        where U : TriggerParams
    {
        // Pending configured incentives whose forced id matches one of these configs are cleared
        // and removed, then a new ConfiguredIncentive is added for each config.
        List<NotificationConfig> configs = IncentiveManager.Instance.GetTriggeredNotifications<T, U>(triggerParams);

        // Clean out old versions of these notifs
        List<Incentive> inFlightConfigs = User.PendingIncentives.FindAll(i => i is ConfiguredIncentive);
        foreach (Incentive inFlightConfig in inFlightConfigs)
        {
            if (configs.Any(config => config.ForcedID == (inFlightConfig as ConfiguredIncentive).ForcedNotifID))
            {
                inFlightConfig.Clear();
                User.PendingIncentives.Remove(inFlightConfig);
            }
        }

        foreach (NotificationConfig config in configs)
        {
            ConfiguredIncentive ci = new ConfiguredIncentive();
            ci.Init(config);
            User.PendingIncentives.Add(ci);
        }
    }
}

/// <summary>
/// An incentive tied to one local notification: Refresh re-fires it and Clear cancels it, before
/// the base behaviour runs.
/// </summary>
public class NotifIncentive : Incentive
{
    public Notif Notif;
    /// <summary>
    /// Fixed notification id, used so that scheduling replaces rather than stacks notifications.
    /// </summary>
    public int ForcedNotifID;

    public NotifIncentive()
        : base()
    {

    }

	public override void Refresh()
	{
        if (this.Notif != null)
        {
            this.Notif.Fire();
        }

		base.Refresh();
	}

	public override void Clear()
	{
        if (this.Notif != null)
        {
            this.Notif.Cancel();
        }

		base.Clear();
	}

    /// <summary>
    /// Copies the timing, collected flag, reward and notification into a new NotifIncentive.
    /// </summary>
    public override Incentive DeepCopy()
    {
        return new NotifIncentive
        {
            Collected = Collected,
            Reward = Reward != null ? Reward.DeepCopy() : null,
            CreationTime = CreationTime,
            TargetTime = TargetTime,
            ExpireTime = ExpireTime,
            Notif = Notif.DeepCopy()
        };
    }
}


#region Specific Incentives

/// <summary>
/// Daily bonus reminder: never expires and grants a single marker resource when collected.
/// </summary>
public class DailyBonusCollectIncentive : NotifIncentive
{
    public DailyBonusCollectIncentive()
        : base()
    {
    }

    public Incentive Init()
    {
        // Fixed notification id shared by every daily bonus incentive.
        this.ForcedNotifID = 2000; // lazy, but existing id that we're skipping spawn for
        CreationTime = DateTime.UtcNow;
        // The target is DailyBonusMinuteDuration minutes from now, passed through
        // Util.EnsureGoodTiming.
        TargetTime = Util.EnsureGoodTiming(DateTime.UtcNow + TimeSpan.FromMinutes(UserManager.Instance.User.DailyBonusMinuteDuration));
        // With MaxValue expiry, CollectRewards never drops it as expired; it stays until claimed
        // or flushed.
        ExpireTime = DateTime.MaxValue;
        Notif = new Notif()
        {
            CreationTime = CreationTime,
            TargetTime = TargetTime,
            Title = GameStrings.DailyBonusIncentiveTitle,
            Subtitle = GameStrings.DailyBonusIncentiveSubtitle,
            TitleAndSub = GameStrings.DailyBonusIncentiveTitleAndSub,
            ForcedID = this.ForcedNotifID
        };
        Reward = new List<Resource>()
        {
            new Resource() { Name = "DailyBonusNotifCollect", Count = 1d }
        };
        // Init schedules the notification at once, so callers only add the result to the pending
        // list.
        Notif.Fire();

        return this;
    }

    public override Incentive DeepCopy()
    {
        return new DailyBonusCollectIncentive
        {
            Collected = Collected,
            Reward = Reward != null ? Reward.DeepCopy() : null,
            CreationTime = CreationTime,
            TargetTime = TargetTime,
            ExpireTime = ExpireTime,
            Notif = Notif.DeepCopy()
        };
    }
}

/// <summary>
/// Welcome-back reminder with the next bonus amount in its text and no expiry.
/// </summary>
public class WelcomeBackBonusIncentive : NotifIncentive
{
    public WelcomeBackBonusIncentive()
        : base()
    {
    }

    public Incentive Init(int nextBonusAmount)
    {
        this.ForcedNotifID = 2001;
        CreationTime = DateTime.UtcNow;

        double minsuntilMidnight = 0;
        // Aims for 20:00 local time on the next day, in hours: at 10:00 it is 44 − 10 = 34 hours;
        // at 21:00 it is 24 − 1 = 23 hours.
        if (DateTime.Now.TimeOfDay.TotalHours < 20)
        {
            minsuntilMidnight = 44 - DateTime.Now.TimeOfDay.TotalHours;
        }
        else
        {            
            minsuntilMidnight = 24 - (DateTime.Now.TimeOfDay.TotalHours - 20);
        }
        // The local-time hour count is added to the UTC clock, so the target lands at the same
        // instant.
        TargetTime = DateTime.UtcNow + TimeSpan.FromHours(minsuntilMidnight);
        ExpireTime = DateTime.MaxValue;
        Notif = new Notif()
        {
            CreationTime = CreationTime,
            TargetTime = TargetTime,
            Title = string.Format(GameStrings.WelcomeBackBonusIncentiveTitle, nextBonusAmount),
            Subtitle = GameStrings.WelcomeBackBonusIncentiveSubtitle,
            TitleAndSub = string.Format(GameStrings.WelcomeBackBonusIncentiveTitleAndSub, nextBonusAmount),
            ForcedID = this.ForcedNotifID
        };
        Reward = new List<Resource>()
        {
            new Resource() { Name = "WelcomeBackBonusNotifCollect", Count = 1d }
        };
        Notif.Fire();

        return this;
    }

    public override Incentive DeepCopy()
    {
        return new WelcomeBackBonusIncentive
        {
            Collected = Collected,
            Reward = Reward != null ? Reward.DeepCopy() : null,
            CreationTime = CreationTime,
            TargetTime = TargetTime,
            ExpireTime = ExpireTime,
            Notif = Notif.DeepCopy()
        };
    }
}

/// <summary>
/// Retention reward that pays credits on a chosen day and expires one day after its target.
/// </summary>
public class RetentionIncentive : NotifIncentive
{
    /// <summary>
    /// CancelRangeMin and CancelRangeMax span the target's local calendar day; AdminShift moves
    /// them along with the target.
    /// </summary>
    public DateTime CancelRangeMin;
    public DateTime CancelRangeMax;

    public RetentionIncentive()
        : base()
    {
    }

    public Incentive Init(double daysFromNow, int rewardAmount, int forcedID)
    {
        this.ForcedNotifID = forcedID;
        CreationTime = DateTime.UtcNow;

        // Retention -> pick a day between 2-4pm (local time), follow "fair" rules
        TargetTime = Util.EnsureGoodTiming(DateTime.UtcNow + TimeSpan.FromDays(daysFromNow));

        DateTime targetLocal = Util.ConvertToLocal(TargetTime);
        // Subtracting the local hours gives the start of the target's local day: a 15:00 local
        // target gives a minimum 15 hours earlier and a maximum 9 hours later.
        CancelRangeMin = TargetTime - TimeSpan.FromHours(targetLocal.TimeOfDay.TotalHours);  // From 12am today
        CancelRangeMax = TargetTime + TimeSpan.FromHours(24 - targetLocal.TimeOfDay.TotalHours); // To 12am tomorrow
        // A claim is possible for one day after the target time; after that CollectRewards drops
        // it with no reward.
        ExpireTime = TargetTime + TimeSpan.FromDays(1);
        Notif = new Notif()
        {
            CreationTime = CreationTime,
            TargetTime = TargetTime,
            Title = string.Format(GameStrings.RetentionIncentiveTitle, rewardAmount),
            Subtitle = string.Format(GameStrings.RetentionIncentiveSubtitle, rewardAmount),
            TitleAndSub = string.Format(GameStrings.RetentionIncentiveTitleAndSub, rewardAmount),
            ForcedID = this.ForcedNotifID
        };
        Reward = new List<Resource>()
        {
            new Resource() { Name = "Credits", Count = rewardAmount },
            new Resource() { Name = "RetentionD" + daysFromNow + "Collect", Count = 1d }
        };
        Notif.Fire();

        return this;
    }

    public override Incentive DeepCopy()
    {
        return new RetentionIncentive
        {
            Collected = Collected,
            Reward = Reward != null ? Reward.DeepCopy() : null,
            CreationTime = CreationTime,
            TargetTime = TargetTime,
            ExpireTime = ExpireTime,
            Notif = Notif.DeepCopy(),
            CancelRangeMin = CancelRangeMin,
            CancelRangeMax = CancelRangeMax
        };
    }
}

#endregion
