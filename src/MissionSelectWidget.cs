/*
 * A single selectable machine tile used by the mission select and free-play dialogs. Init stores
 * the load target, machine, stats type, optional mission and lock flag, and sets the machine
 * image, lock state and mission icon from them. A click on an unlocked tile raises OnClick, starts
 * the mission if there is one and logs a select event. Half a second later it points the shared
 * LoadTarget at the machine, closes all dialogs and loads the slot level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Engine;
using Collapsing;
using UnityEngine;

public class MissionSelectWidget : MonoBehaviour
{
    public tk2dSprite MachineImage;
    public tk2dSprite LockIcon;
    public tk2dSprite MissionIcon;
    public tk2dUIItem SelectButton;
    public GameObject SelectButtonContainer;

    protected string m_machine;
    protected string m_statsType;
    protected Mission m_mission;
    protected LoadTarget m_loadTarget;
    protected bool m_locked;

    public event Action OnClick;

    private void Start()
    {
        if (SelectButton != null)
        {
            // The coroutine runs on UnityRunner.Instance rather than on this widget, so its
            // continuation does not depend on this widget staying active after OnClick closes the
            // owning dialog.
            SelectButton.OnClick += () => { UnityRunner.Instance.StartCoroutine(SelectButton_OnClick()); };
        }

    }

    public void Init(LoadTarget loadTarget, string machine, string statsType, Mission mission = null, bool locked = false)
    {
        m_loadTarget = loadTarget;
        m_machine = machine;
        m_statsType = statsType;
        m_mission = mission;
        m_locked = locked;

        if (MachineImage != null && MachineImage.gameObject != null)
        {
            // The machine picture is the sprite named after the machine plus "_Framed".
            MachineImage.SetSprite(m_machine + "_Framed");
        }
        if (LockIcon != null && LockIcon.gameObject != null)
        {
            LockIcon.gameObject.SetActive(locked);
            // The button container is toggled only when a LockIcon exists; a locked tile hides the
            // button.
            if (SelectButtonContainer != null)
            {
                SelectButtonContainer.SetActive(!locked);
            }
        }
        if (m_locked)
        {
            // Locked tiles are tinted to half brightness, and SelectButton_OnClick ignores clicks
            // on them.
            MachineImage.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        }
        // Free-play tiles pass no mission, so the icon is hidden.
        if (m_mission == null)
        {
            MissionIcon.gameObject.SetActive(false);
        }
        else if (MissionIcon != null && MissionIcon.gameObject != null)
        {
            // Icon sprite names follow the mission type, with three substitutions. Payline-only
            // symbol collection uses "WinSymbols", and WinCredits during free spins or a bonus
            // uses "FreespinWin" or "BonusWin". Any other WinCredits mission keeps "WinCredits".
            if (m_mission.Type == "CollectSymbols")
            {
                if (((CollectSymbolsMission)m_mission).OnlyOnWin)
                {
                    MissionIcon.SetSprite("WinSymbols");
                }
                else
                {
                    MissionIcon.SetSprite(m_mission.Type);
                }
            }
            else
            {
                string missionType = m_mission.Type;
                if (m_mission.Type == "WinCredits")
                {
                    WinCreditsMission winCreditsMission = m_mission as WinCreditsMission;
                    switch (winCreditsMission.During)
                    {
                        case WinCreditsMission.DuringType.FreeSpin:
                            missionType = "FreespinWin";
                            break;
                        case WinCreditsMission.DuringType.Bonus:
                            missionType = "BonusWin";
                            break;
                    }
                }
                MissionIcon.SetSprite(missionType);
            }
        }
    }

    IEnumerator SelectButton_OnClick()
    {
        if (m_locked)
        {
            yield break;
        }
        // Raised before anything else so the owning dialog can react and close at once.
        if (OnClick != null)
        {
            OnClick();
        }

        Dictionary<string, object> selectStats = new Dictionary<string, object>
        {
            { "machine", m_machine },
        };

        if (m_mission != null)
        {
            MissionManager.Instance.StartMission(m_mission);
            selectStats["stage"] = m_mission.Stage.ID;
            MissionData missionData = MissionManager.Instance.GetMissionData(UserManager.Instance.User, m_mission);
            selectStats["mission_type"] = m_mission.Type;
            selectStats["current_value"] = missionData.Progress;
            selectStats["goal_value"] = missionData.Goal;

            if (m_mission is CollectSymbolsMission)
            {
                CollectSymbolsMission missionCS = m_mission as CollectSymbolsMission;
                selectStats["symbol"] = missionCS.Symbol;
                selectStats["is_payline_only"] = missionCS.OnlyOnWin;
            }
        }

        // The event name embeds the stats type; "Complete" gives "missionCompleteDialogSelect".
        StatsManager.Instance.LogEvent(String.Format("mission{0}DialogSelect", m_statsType), selectStats);

        // Hack to delay while popup transistions
        yield return new WaitForSeconds(0.5f);

        m_loadTarget.MachineName = m_machine;
        BundleDescription bundle = ConfigManager.Instance.Bundles.Find(b => b.Name == m_machine);
        // The load type comes from the configured bundle whose name matches the machine.
        m_loadTarget.LoadType = bundle.LoadType;
        m_loadTarget.IsHighRoller = false;
        UILogic ui = FindObjectOfType<UILogic>();
        if (ui != null)
        {
            // Remaining dialogs and the modal background are cleared before the level loads.
            ui.DialogManager.CloseAllDialogs();
            ui.HideModalBG();
        }
        Util.LoadSlotLevel(m_machine);
    }
}
