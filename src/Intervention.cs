/*
 * Holds one intervention definition (a sale, an XP boost, an RTP change or bonus credits) and
 * applies it to the current user. The constructor maps the type string to InterventionType and
 * builds only the payload that type uses. IsValid checks the user's stored intervention name and
 * cohort. Fire records start dates and the active name in the user's Dates and Strings, logs an
 * event, hands the payload to the matching manager, and queues a dialog subject to a cooldown. RTP
 * interventions track their own start key and never show a dialog.
 */
using System;
using System.Collections.Generic;
using Talvirio;
using Engine;

public class Intervention
{
  public InterventionType Type;
  public double Credits;
  public BonusXPModifier XP;
  public double RTPAdjustment;
  public Sale Sale;
  public string Cohort;
  public string Name;
  public int Priority;
  public TimeSpan DialogCooldown;
  public TimeSpan Duration;

  /// <summary>
  /// dialogCD is in days and duration is in hours. An unrecognised type string leaves Type at its
  /// default value and builds no payload.
  /// </summary>
  public Intervention(string name, string type, string cohort, int priority, int dialogCD, double xp, int duration, double rtp, double credits, double sale)
  {
    this.Name = name;
    this.Cohort = cohort;
    this.Priority = priority;
    this.DialogCooldown = TimeSpan.FromDays(dialogCD);

    switch (type)
    {
      case "Sale":
        this.Type = InterventionType.Sale;
        // Duration is set only for Sale and XP; the other types keep TimeSpan.Zero.
        this.Duration = TimeSpan.FromHours(duration);
        this.Sale = new Sale(this.Name, "sale_text", -1, (float)sale, new List<IModuleDataObject>(), new List<Condition>(), TimeSpan.Zero, TimeSpan.Zero, TimeSpan.FromMinutes(30), false, false);
        break;
      case "XP":
        this.Type = InterventionType.XP;
        this.Duration = TimeSpan.FromHours(duration);
        this.XP = new BonusXPModifier("All", xp);
        break;
      case "RTP":
        this.Type = InterventionType.RTP;
        this.RTPAdjustment = rtp;
        break;
      case "BonusCredits":
        this.Type = InterventionType.BonusCredits;
        this.Credits = credits;
        break;
      default:
        break;
    }
  }

  public bool IsValid()
  {
    User user = UserManager.Instance.User;

    // Once a name is stored under "Intervention", only an intervention with that same name stays
    // valid.
    if (user.Strings.ContainsKey("Intervention") && this.Name != user.Strings["Intervention"])
    {
      return false;
    }

    return ConfigManager.Instance.IsValidCohort(this.Cohort);
  }

  public void Fire(UILogic ui)
  {
    User user = UserManager.Instance.User;

    if (this.Type != InterventionType.RTP)
    {
      // The start block runs only when no start is recorded, or when the recorded end is later
      // than the recorded start, meaning the previous run has finished. If a start exists with no
      // end, the block is skipped and the start date is left unchanged.
      if (!user.Dates.ContainsKey("InterventionStart") || (user.Dates.ContainsKey("InterventionEnd") && user.Dates["InterventionEnd"] > user.Dates["InterventionStart"]))
      {
        StatsManager.Instance.LogEvent("CRMIntervention", new Dictionary<string, object>()
        {
          {"Name", this.Name},
          {"Type", this.Type.ToString()},
          {"Churn", RocketNetwork.PayerChurnProbability},
          {"MedianWallet", RocketNetwork.MedianWallet},
          {"Wallet", user.Credits}
        });
        user.Dates["InterventionStart"] = DateTime.UtcNow;

        // The XP end is written only the first time, so a later XP intervention does not extend
        // it.
        if (this.Type == InterventionType.XP && !user.Dates.ContainsKey("InterventionXPEnd"))
        {
          user.Dates["InterventionXPEnd"] = DateTime.UtcNow + this.Duration;
        }

        // BonusCredits does not store its name, so it never narrows what IsValid accepts later.
        if (this.Type != InterventionType.BonusCredits)
        {
          user.Strings["Intervention"] = this.Name;
        }
      }
    }
    else if (!user.Dates.ContainsKey("InterventionRTPStart"))
    {
      // The RTP start is recorded once, and later calls skip both the date and the log.
      user.Dates["InterventionRTPStart"] = DateTime.UtcNow;
      StatsManager.Instance.LogEvent("CRMIntervention", new Dictionary<string, object>()
      {
        {"Name", this.Name},
        {"Type", this.Type.ToString()},
        {"Churn", RocketNetwork.PayerChurnProbability},
        {"MedianWallet", RocketNetwork.MedianWallet},
        {"Wallet", user.Credits}
      });
    }

    // Payloads and dialogs are applied on every call that has a UI, even when the start block
    // above was skipped.
    if (ui != null)
    {
      if (this.Type == InterventionType.Sale)
      {
        SaleManager.Instance.InterventionSale = this.Sale;
      }

      if (this.Type == InterventionType.XP)
      {
        ConfigManager.Instance.InterventionXP = this.XP;
      }

      if (this.Type == InterventionType.RTP)
      {
        MachineModifierManager.Instance.InterventionModifier = (float)this.RTPAdjustment;
      }

      if (this.Type != InterventionType.RTP )
      {
        // The dialog is shown when none has fired yet or the cooldown has passed. For example,
        // with a 1-day cooldown, a dialog fired 23 hours ago is skipped. The fire time is stamped
        // only when the dialog was actually created.
        if (!user.Dates.ContainsKey("InterventionDialogFired") || DateTime.UtcNow - user.Dates["InterventionDialogFired"] > this.DialogCooldown)
        {
          var dialog = ui.DialogManager.CreateDialog<InterventionDialog>("CRMDialog", "DialogPrefabs/");

          if (dialog != null)
          {
            dialog.Init(this);

            ui.DialogManager.Queue<InterventionDialog>(dialog, false);

            UserManager.Instance.User.Dates["InterventionDialogFired"] = DateTime.UtcNow;
          }
        }
      }
    }
  }
}
