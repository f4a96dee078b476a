using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Admin Mission Page
/// 
/// Allows to skip missions, unlock machines, etc.
/// </summary>
public class AdminMissionPage : AdminPage
{
    #region Constants

    private const string MISSION_TITLE = "Missions";

    #endregion

    #region Private Variables

    private List<List<AdminElement>> Rows;
    private string StageTarget = string.Empty;

    #endregion

    /// <summary>
    /// Constructor for mission page
    /// </summary>
    /// <param name="controller">page controller</param>
    public AdminMissionPage(AdminController controller) : base(controller)
    {
        Rows = new List<List<AdminElement>>();

        Rows.Add(new List<AdminElement> 
        { 
            new AdminElement(AdminElementType.BUTTON, "Complete Active Mission", (element) =>
            {
                if (MissionManager.Instance.ActiveMission != null)
                {
                    MissionManager.Instance.CompleteActiveMission();
                }
            })
        });

        Rows.Add(new List<AdminElement>
        {
            new AdminElement(AdminElementType.BUTTON, "Unlock All Machines (reloads Lobby)", (element) =>
            {
                int farthestUnlockMachine = 0;
                foreach (Stage stage in StageManager.Instance.Stages)
                {
                    Stage.StageState state = StageManager.Instance.GetCurrentState(stage);

                    if (state == Stage.StageState.Available && stage.Type == Stage.StageType.MachineUnlock)
                    {
                        farthestUnlockMachine = stage.ID;
                    }
                }
                if (farthestUnlockMachine > 0)
                {
                    foreach (Stage stage in StageManager.Instance.Stages)
                    {
                        Stage.StageState state = StageManager.Instance.GetCurrentState(stage);

                        if (state != Stage.StageState.Completed && stage.ID <= farthestUnlockMachine)
                        {
                            StageManager.Instance.CompleteStage(stage, true);
                        }
                    }
                    UnityEngine.Application.LoadLevel("LobbyLoader");
                }
            })
        });

        AdminElement stageTargetElement = new AdminElement(AdminElementType.TEXT_FIELD, StageTarget);
        Rows.Add(new List<AdminElement>
        {
            stageTargetElement,
		    new AdminElement(AdminElementType.BUTTON, "Skip to Stage (reloads Lobby)", (element) =>
            {
                StageTarget = stageTargetElement.Text;
                int target = Convert.ToInt32(StageTarget);
                if (target > 0)
                {
                    foreach (Stage stage in StageManager.Instance.Stages)
                    {
                        Stage.StageState state = StageManager.Instance.GetCurrentState(stage);

                        if (state != Stage.StageState.Completed && stage.ID < target)
                        {
                            StageManager.Instance.CompleteStage(stage, true);
                        }
                    }
                    UnityEngine.Application.LoadLevel("LobbyLoader");
                }
            })
        });
    }

    #region AdminPage Overrides

    protected override string GetTitle()
    {
        return MISSION_TITLE;
    }

    protected override void Draw()
    {
        DrawElements(Rows, false);
    }

    #endregion
}
