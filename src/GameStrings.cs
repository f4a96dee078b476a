/*
 * Holds player-facing text as public static strings, grouped into regions for incentive
 * notifications, the rate-the-app prompt and the penthouse entry check.
 */
using UnityEngine;

public class GameStrings
{
#region Incentive
	public static string DailyBonusIncentiveTitle = "Your credit bonus is ready to collect!";
	public static string DailyBonusIncentiveSubtitle = "Get your free credits now!";
	/// <summary>
	/// Built once from the two fields above when the class initializes, which relies on those
	/// fields being declared first. Later changes to those fields do not update it.
	/// </summary>
	public static string DailyBonusIncentiveTitleAndSub = DailyBonusIncentiveTitle + " " + DailyBonusIncentiveSubtitle;

	/// <summary>
	/// {0} marks a composite-format slot for string.Format.
	/// </summary>
	public static string WelcomeBackBonusIncentiveTitle = "{0} FREE credits are waiting to be claimed.";
	public static string WelcomeBackBonusIncentiveSubtitle = "Play Slots. Slots? Slots! today!";
	/// <summary>
	/// Written out in full rather than concatenated, so edits to the title or subtitle must be
	/// repeated here. Its capitalisation also differs slightly from the separate fields.
	/// </summary>
	public static string WelcomeBackBonusIncentiveTitleAndSub = "{0} FREE credits are waiting to be claimed. Play Slots. Slots? Slots! Today!";

	public static string RetentionIncentiveTitle = "You won {0} FREE bonus credits!";
	public static string RetentionIncentiveSubtitle = "Play Slots. Slots? Slots! And win big!";
	public static string RetentionIncentiveTitleAndSub = "You won {0} FREE bonus credits! Play Slots. Slots? Slots! and win big!";
	
	public static string NoonIncentiveTitle = "Free Credits! Slots. Slots? Slots! Baby!";
	public static string NoonIncentiveSubtitle = "You've already won free credits!";
	public static string NoonIncentiveTitleAndSub = "Slots. Slots? Slots! Baby! Here's some free credits!";

	public static string SaleIncentiveTitle = "A sale just started!";
	public static string SaleIncentiveSubtitle = "Play now for great deals on credits!";
	public static string SaleIncentiveTitleAndSub = SaleIncentiveTitle + " " + SaleIncentiveSubtitle;
#endregion

#region Rate Us
	public static string RateAppDialogText = "Share your love of Vegas and rate this game!";
	public static string RateAppFeedbackText = "If you have any suggestions or trouble with the game, please contact us!";
	public static string RateAppRequestText1 = "Lady luck treating you well? Give us review!";
	public static string RateAppRequestText2 = "5 Star reviews help us keep free updates coming.";
#endregion

#region Penthouse Messages
	/// <summary>
	/// {0} takes the required credit amount.
	/// </summary>
	public static string HighRollerRequirementText = "You require at least {0} credits to enter the Penthouse.";
#endregion
}
