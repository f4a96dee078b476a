/*
 * A two-page rating dialog. CanShowFromMultiplier gates it on a big win, a cooldown date and a
 * count of session days, and Start resets the date and the count. Any star grants the rating
 * incentive. Five stars lead to a review page, whose button grants the review incentive and opens
 * the configured URL, while fewer stars open a support email.
 */
using System;
using System.Collections.Generic;
using Engine;
using UnityEngine;

public class RateAppDialogV2 : DialogView
{
	private const string LastRatingDate = "LastRatingDate";
	private const string RatingSessionDays = "RatingSessionDays";

	public tk2dUIItem CloseButton;
	public tk2dUIItem[] Stars;
	public GameObject RatePage;
	public GameObject ReviewPage;
	public tk2dUIItem ReviewButton;
	public tk2dTextMesh RewardText;
	public event Action OnClose;
	public event Action OnDialogClosed;
	private bool Granted;

	public static bool CanShowFromMultiplier(double winMultiplier)
	{
		User user = UserManager.Instance.User;
		// A multiplier of 10 passes; 9.5, or a missing user, fails.
		if (user == null || winMultiplier < 10)
		{
			return false;
		}
		DateTime? last = user.GetDate(LastRatingDate);
		// The cooldown must be strictly over 11 days: a dialog shown 12 days ago with 3 session
		// days passes, while exactly 11 days fails.
		return (!last.HasValue || (DateTime.UtcNow - last.Value).TotalDays > 11) && user.GetResource(RatingSessionDays).Count >= 3;
	}

	void Start()
	{
		// Both are reset on showing, so even a dismissed dialog restarts the cooldown and the
		// session count.
		UserManager.Instance.User.GetResource(RatingSessionDays).Count = 0;
		UserManager.Instance.User.SetDate(LastRatingDate, DateTime.UtcNow);
		CloseButton.OnClick += Close;
		for (int i = 0; i < Stars.Length; i++)
		{
			int rating = i + 1;
			Stars[i].OnClick += () => Star_OnClick(rating);
		}
		if (ReviewButton != null)
		{
			ReviewButton.OnClick += ReviewButton_OnClick;
		}
		RatePage.SetActive(true);
		ReviewPage.SetActive(false);
		StatsManager.Instance.LogEvent("rateDialogView", StatsManager.Instance.BuildPlayerStateStats());
	}

	private void Star_OnClick(int rating)
	{
		Dictionary<string, object> stats = StatsManager.Instance.BuildPlayerStateStats();
		stats["starRating"] = rating.ToString();
		StatsManager.Instance.LogEvent("rateDialogStarClicked", stats);
		RateAppConfig config = PlatformConstants.GetConfig<RateAppConfig>();
		Grant(config != null ? config.CreditIncentive : 0, "RateAppStars");
		if (rating < 5)
		{
			UserManager.Instance.InvokeSupportEmail("RateApp", null);
			Close();
			return;
		}
		RatePage.SetActive(false);
		ReviewPage.SetActive(true);
		if (RewardText != null && config != null)
		{
			// N0 groups digits, so 25000 shows as 25,000 under an English culture.
			RewardText.text = string.Format("{0:N0}", config.CreditReviewIncentive);
		}
	}

	private void ReviewButton_OnClick()
	{
		RateAppConfig config = PlatformConstants.GetConfig<RateAppConfig>();
		if (config != null)
		{
			Grant(config.CreditReviewIncentive, "RateAppReview");
			Util.OpenURL(config.Url);
		}
		StatsManager.Instance.LogEvent("reviewRequestDialogAccept", StatsManager.Instance.BuildPlayerStateStats());
		Close();
	}

	private void Grant(long credits, string source)
	{
		// Nothing is granted for zero, so with no config neither credits nor OnClose follow.
		if (credits <= 0)
		{
			return;
		}
		UserManager.Instance.User.Credits += credits;
		StatsManager.Instance.AppendHeartbeatStatsData("Inflow", source, credits);
		UserManager.Instance.Save(true);
		Granted = true;
	}

	public override void Close()
	{
		base.Close();
		// OnClose fires only after some credits were granted; OnDialogClosed fires on every close.
		if (Granted && OnClose != null)
		{
			OnClose();
		}
		if (OnDialogClosed != null)
		{
			OnDialogClosed();
		}
	}
}
