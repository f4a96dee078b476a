/*
 * Dialog shown for an intervention. Init logs a view, shows only the panel for the intervention's
 * type, fills in its text, and wires up the OK button. The OK button always closes the dialog. For
 * bonus credits it also grants the credits, and for a sale it also opens the purchase dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InterventionDialog : DialogView
{
  public GenericButton OKButton;
  public GameObject Sale;
  public GameObject XP;
  public GameObject Bonus;
  public tk2dTextMesh SaleText;
  public tk2dTextMesh XPText;
  public tk2dTextMesh XPDuration;
  public tk2dTextMesh BonusText;

  public void Init(Intervention intervention)
  {
    StatsManager.Instance.LogEvent("CRMInterventionDialogView", new Dictionary<string, object>()
    {
      {"Type", intervention.Type.ToString() }
    });

    // All panels are hidden first so that only one ends up visible. Any type other than Sale or XP
    // falls through to the bonus panel.
    if (this.Sale != null)
    {
      this.Sale.SetActive(false);
    }

    if (this.XP != null) this.XP.SetActive(false);

    if (this.Bonus != null) this.Bonus.SetActive(false);

    if (intervention.Type == InterventionType.Sale)
    {
      if (this.Sale != null) this.Sale.SetActive(true);

      // A PercentageDiscount of 0.25 displays as "+25%".
      if (this.SaleText != null) this.SaleText.text = "+" + (intervention.Sale.PercentageDiscount * 100f) + "%";

      this.OKButton.SetText("GET CREDITS");
    }
    else if (intervention.Type == InterventionType.XP)
    {
      if (this.XP != null) this.XP.SetActive(true);

      if (this.XPText != null) this.XPText.text = ((intervention.XP.XPMultiplier * 100d).ToString() + "% XP");

      if (this.XPDuration != null)
      {
        // Rounds the remaining time up, so 2.1 hours left shows "Ends in 3 hours". This reads
        // InterventionXPEnd, which Fire sets for XP before it queues the dialog.
        int hours = (int)Math.Ceiling((UserManager.Instance.User.Dates["InterventionXPEnd"] - DateTime.UtcNow).TotalHours);
        this.XPDuration.text = "Ends in " + hours + " hours";
      }

      this.OKButton.SetText("THANKS!");
    }
    else
    {
      if (this.Bonus != null) this.Bonus.SetActive(true);

      if (this.BonusText != null) this.BonusText.text = Util.CreditFormat(intervention.Credits, false, false, Util.DecimalFormat.NoDecimals);

      this.OKButton.SetText("THANKS!");
    }

    // Each call to Init adds another set of click handlers to the same button.
    this.OKButton.gameObject.GetComponent<tk2dUIItem>().OnClick += this.Close;

    if (intervention.Type == InterventionType.BonusCredits)
    {
      this.OKButton.gameObject.GetComponent<tk2dUIItem>().OnClick += () => { GrantCredits(intervention.Credits); };
    }

    if (intervention.Type == InterventionType.Sale)
    {
      UILogic ui = FindObjectOfType<UILogic>();

      if (ui != null)
      {
        this.OKButton.gameObject.GetComponent<tk2dUIItem>().OnClick += () => { ui.ShowPurchaseDialog("InterventionDialog", string.Empty, null, "MainPage"); };
      }
    }
  }

  private void GrantCredits(double credits)
  {
    Engine.Resource rsc = new Engine.Resource()
    {
      Name = "Credits",
      Count = credits
    };

    UserManager.Instance.User.UpdateResource(rsc);
    UserManager.Instance.TrackInflow("CRMDialog", rsc.Count);
    // Stamping InterventionEnd after the start lets Fire begin the next intervention.
    UserManager.Instance.User.Dates["InterventionEnd"] = DateTime.UtcNow;

    SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);
    SlotsAudioManager.Instance.Play(Resources.Load("Audio/PayoutSound") as AudioClip);
  }
}
