/*
 * Queues the email request dialog for users with no registered email. The regular path needs level
 * 5 and seven days since the last showing; the sweepstakes path only needs a user. Init must
 * supply the user and dialog manager first.
 */
using System;
using Assets.SlotMachineLogic;
using Engine;

public class EmailRequestManager
{
	private const string LastShownDate = "EmailRequestLastShown";
	private const int MinLevel = 5;
	private const double DaysBetweenRequests = 7;
	private static EmailRequestManager instance;
	private User User;
	private DialogManager Dialogs;

	public static EmailRequestManager Instance
	{
		get { return instance ?? (instance = new EmailRequestManager()); }
	}

	public void Init(User user, DialogManager dialogs)
	{
		User = user;
		Dialogs = dialogs;
	}

	public EmailRequest AttemptToCollect()
	{
		if (User == null || User.Level.LevelNum < MinLevel)
		{
			return null;
		}
		DateTime? last = User.GetDate(LastShownDate);
		// E.g. last shown 6.5 days ago returns null; seven days or more, or never shown, tries to
		// show.
		return last.HasValue && (DateTime.UtcNow - last.Value).TotalDays < DaysBetweenRequests ? null : Show();
	}

	public EmailRequest AttemptToCollectSweepstakes()
	{
		return User != null ? Show() : null;
	}

	private EmailRequest Show()
	{
		if (Dialogs == null || !string.IsNullOrEmpty(User.Stats.RegisteredEmail))
		{
			return null;
		}
		EmailRequest dialog = Dialogs.CreateDialog<EmailRequest>("EmailRequest", "DialogPrefabs/");
		if (dialog != null)
		{
			// The date is stamped only when a dialog was created, so a failed creation doesn't
			// start the seven-day wait.
			User.SetDate(LastShownDate, DateTime.UtcNow);
			Dialogs.Queue(dialog);
		}
		return dialog;
	}
}
