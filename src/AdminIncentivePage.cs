using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Admin Incentive Page
/// 
/// Allows access to time-based incentives
/// </summary>
public class AdminIncentivePage : AdminPage
{
    #region Constants

    private const string INCENTIVE_TITLE = "Incentives";

    #endregion

    #region Private Variables

    private List<List<AdminElement>> Rows;
    private AdminElement IncentiveData;

    #endregion

    /// <summary>
    /// Constructor for incentive page
    /// </summary>
    /// <param name="controller">page controller</param>
    public AdminIncentivePage(AdminController controller) : base(controller)
    {
        Rows = new List<List<AdminElement>>();
        IncentiveData = new AdminElement(AdminElementType.TEXT_AREA, string.Empty);
        Rows.Add(new List<AdminElement> { IncentiveData });

        Rows.Add(new List<AdminElement> 
        { 
            new AdminElement(AdminElementType.BUTTON, "Shift all incentives by 1 hour", (element) =>
            {
                IncentiveManager.Instance.AdminShift(TimeSpan.FromHours(1));
            }),
            new AdminElement(AdminElementType.BUTTON, "Add noon incentive", (element) =>
            {
                IncentiveManager.Instance.FlushAndCreateNoonIncentive();
            }),
            new AdminElement(AdminElementType.BUTTON, "Shift last played by 6 hours", (element) =>
            {
                UserManager.Instance.User.Stats.LastPlayed = UserManager.Instance.User.Stats.LastPlayed.Value - TimeSpan.FromHours(6);
                UserManager.Instance.User.Stats.LastPlayedDay = UserManager.Instance.User.Stats.LastPlayedDay.Value - TimeSpan.FromHours(6);
                UserManager.Instance.User.Stats.LastPossibleSessionEnd = DateTime.UtcNow - TimeSpan.FromHours(6);
                UserManager.Instance.Save(true);
            })
        });
    }

    #region AdminPage Overrides

    protected override string GetTitle()
    {
        return INCENTIVE_TITLE;
    }

    protected override void Draw()
    {
        IncentiveData.Text = IncentiveManager.Instance.BuildStateText();
        DrawElements(Rows, true);
    }

    #endregion
}
