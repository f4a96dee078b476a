using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Admin Log Page
/// 
/// Displays application logs
/// </summary>
public class AdminLogPage : AdminPage
{
    #region Constants

    private const string LOG_TITLE = "Logs";

    #endregion

    #region Private Variables

    private AdminLogger Logger;
    string Email = "test@abc.def";
    List<List<AdminElement>> Rows;
    bool ViewErrorLogs = false;
    bool ViewNormalLogs = false;
    List<List<AdminElement>> LogRows;
    DateTime LastChecked;
    bool ForceCheck;
    private int FocusIndex = -1;
    private string FocusError;

    #endregion

    /// <summary>
    /// Constructor for Log page
    /// </summary>
    /// <param name="controller">page controller</param>
    public AdminLogPage(AdminController controller, AdminLogger logger) : base(controller)
    {
        // Initialize page elements
        Logger = logger;
        Rows = new List<List<AdminElement>>();

        Rows.Add(new List<AdminElement> 
        { 
            new AdminElement(AdminElementType.BUTTON, "Errors (" + (ViewErrorLogs ? "On" : "Off") + ")", (element) =>
            {
                ViewErrorLogs = !ViewErrorLogs;
                element.Text = "Errors (" + (ViewErrorLogs ? "On" : "Off") + ")";
                // Set log rows and refresh log view screen
                ForceCheck = true;
            }),
            new AdminElement(AdminElementType.BUTTON, "Logs (" + (ViewNormalLogs ? "On" : "Off") + ")", (element) =>
            {
                ViewNormalLogs = !ViewNormalLogs;
                element.Text = "Logs (" + (ViewNormalLogs ? "On" : "Off") + ")";
                // Set log rows and refresh log view screen
                ForceCheck = true;
            })
        });

        AdminElement email = new AdminElement(AdminElementType.TEXT_FIELD, Email);
        Rows.Add(new List<AdminElement>
        {
            email,
            new AdminElement (AdminElementType.BUTTON, "Email Unity Logs", (element) => 
            {
                var formatedLogs = Logger.LogStrings.Aggregate(String.Empty, (current, log) => current + "\n" + log.Key + "\n" + log.Value + "\n");
               
                var body = "&body=" + Util.EscapeURL(formatedLogs);        
                var url = "mailto:" + email.Text + "?subject=Error%20Logs" + body + "%0D%0A";
                Util.OpenURL(url);
            })
        });

        SetLogRows();
    }

    #region AdminPage Overrides

    protected override string GetTitle()
    {
        return LOG_TITLE;
    }

    protected override void Draw()
    {
        if (ForceCheck || DateTime.Now > LastChecked.AddSeconds(1))
        {
            SetLogRows();
            ForceCheck = false;
        }

        DrawElements(Rows.Concat(LogRows).ToList(), true);
    }

    #endregion

    #region Private Utility

    private void SetLogRows()
    {
        LogRows = new List<List<AdminElement>>();

        int index = 0;
        foreach (var log in Logger.LogStrings)
        {
            if (ViewNormalLogs || (ViewErrorLogs && Logger.LogTypes[log.Key] == LogType.Error))
            {
                // Button for input log
                LogRows.Add(new List<AdminElement>
                {
                    new AdminElement(AdminElementType.BUTTON, log.Key, (element) =>
                    {
                        FocusIndex = Logger.LogStrings.IndexOf(log);
                        SetLogRows();
                    }, Logger.LogTypes[log.Key] == LogType.Error && ViewErrorLogs ? Color.red: (Color?)null, 1, Screen.width / 1.2f)
                });

                // Display expanded log details
                if (FocusIndex == index)
                {
                    LogRows.Add(new List<AdminElement>
                    {
                        new AdminElement(AdminElementType.TEXT_AREA, log.Value, null, Logger.LogTypes[log.Key] == LogType.Error && ViewErrorLogs ? Color.red: (Color?)null)
                    });
                }
            }

            index++;
        }

        LastChecked = DateTime.Now;
    }

    #endregion
}
