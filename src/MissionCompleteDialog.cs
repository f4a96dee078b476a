/*
 * Reuses the mission select dialog to show the next stage's missions once a stage is finished, and
 * replaces its analytics with completion events. Init stores the completed stage and mission and
 * the "Complete" stats type before handing off to the base Init. That Init builds the widgets and
 * ends by calling the overridden LogOpenStats.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;
using Holoville.HOTween;
using Collapsing;
using UnityEngine;

public class MissionCompleteDialog : MissionSelectDialog
{
    protected Stage m_previousStage;
    protected Mission m_previousMission;

    /// <summary>
    /// These assignments must come before the base Init call. It passes m_statsType to every widget
    /// and ends by calling LogOpenStats, which reads both previous fields.
    /// </summary>
    public void Init(Stage previousStage, Mission previousMission, Stage newStage)
    {
        m_previousStage = previousStage;
        m_previousMission = previousMission;
        m_statsType = "Complete";
        Init(newStage);
    }

    protected override void LogOpenStats()
    {
        // With no completed mission there is nothing to report, so no view event is logged.
        if (m_previousMission == null)
        {
            return;
        }

        MissionData missionData = MissionManager.Instance.GetMissionData(UserManager.Instance.User, m_previousMission);

        // Each reward total adds up every matching resource on the completed stage. Two Credits
        // entries of 100 and 50 report 150, and a missing type reports 0.
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "completed_stage", m_previousStage.ID },
            { "next_stage", m_stage.ID },
            { "completed_machine", m_previousMission.Machine },
            { "completed_mission_type", m_previousMission.Type },
            { "completed_goal_value", missionData.Goal },
            { "reward_credits", m_previousStage.Rewards.Where(resource => resource.Name == "Credits").Sum(resource => resource.Count) },
            { "reward_energy", m_previousStage.Rewards.Where(resource => resource.Name == "Energy").Sum(resource => resource.Count) },
            { "reward_upgradeTokens", m_previousStage.Rewards.Where(resource => resource.Name == "UpgradeTokens").Sum(resource => resource.Count) }
        };

        // Collect-symbol missions also report their target symbol and whether only winning
        // paylines count.
        if (m_previousMission is CollectSymbolsMission)
        {
            CollectSymbolsMission previousMission = m_previousMission as CollectSymbolsMission;
            parameters["completed_symbol"] = previousMission.Symbol;
            parameters["completed_is_payline_only"] = previousMission.OnlyOnWin;
        }

        StatsManager.Instance.LogEvent("missionCompleteDialogView", parameters);
    }

    /// <seealso cref="DialogView.Close">
    public override void Close()
    {
        if (CloseButton != null && CloseButton.gameObject != null)
        {
            CloseButton.OnClick -= CloseButton_OnClick;
        }
        // base.Close is MissionSelectDialog.Close, which already logs missionSelectDialogCancel,
        // so one close logs that event and then this completion event.
        base.Close();

        StatsManager.Instance.LogEvent("missionCompleteDialogCancel", new Dictionary<string, object>
        {
            { "completedStage", m_previousStage.ID },
            { "nextStage", m_stage.ID }
        });
    }
}
