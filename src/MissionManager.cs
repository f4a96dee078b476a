using Engine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MissionManager 
{
    protected Coroutine TimerCoroutine;
    protected double LastBet;

    protected static MissionManager instance = null;

    public static MissionManager Instance
    {
        get { return instance ?? (instance = new MissionManager()); }
    }

    public Mission ActiveMission { get; private set; }
    public Mission LastCompletedMission { get; set; }

    public event Action<Mission, double, double> OnMissionProgress;
    public event Action<Mission, MissionData> OnMissionLimitUpdated;
    public event Action<Mission> OnMissionCompleted;

	public void StartMission(Mission mission)
	{
        User user = UserManager.Instance.User;

        if (!user.Missions.ContainsKey(mission.Key) || user.Missions[mission.Key].Failed || IsReadyToFail(user, mission))
        {
            if (!(mission is FreeMaxBetMission) || !user.Missions.ContainsKey(mission.Key))
            {
                InitializeMissionData(mission);
            }
        }

        ActiveMission = mission;

        if( TimerCoroutine != null )
        {
            UnityRunner.Instance.StopCoroutine(TimerCoroutine);
            TimerCoroutine = null;
        }
	}

    public void PauseActiveMission()
    {
        if (ActiveMission != null)
        {
            ActiveMission = null;
        }

        if (TimerCoroutine != null)
        {
            UnityRunner.Instance.StopCoroutine(TimerCoroutine);
            TimerCoroutine = null;
        }
    }

    protected void InitializeMissionData(Mission mission)
    {
        User user = UserManager.Instance.User;

        user.Missions[mission.Key] = new MissionData
        {
            Key = mission.Key,
            Goal = mission.Goal,
            Progress = 0,
            Completed = false,
            CompletedTime = DateTime.MinValue,
            Failed = false,
            SpinsCompleted = 0,
            FirstSpinTime = DateTime.MinValue,
            ChainLayout = null
        };

        UserManager.Instance.Save();
    }

    public void CompleteActiveMission()
    {
        User user = UserManager.Instance.User;

        if (user.Missions.ContainsKey(ActiveMission.Key))
        {
            MissionData missionData = user.Missions[ActiveMission.Key];

            if (!missionData.Completed && IsReadyToComplete(user, ActiveMission))
            {
                missionData.Completed = true;
                missionData.CompletedTime = DateTime.Now;
                // Complete the Stage, granting its rewards and advancing Stages.
                StageManager.Instance.CompleteStage(ActiveMission.Stage, true);
                UserManager.Instance.Save();

                LastCompletedMission = ActiveMission;

                if (OnMissionCompleted != null)
                {
                    OnMissionCompleted(ActiveMission);
                }
            }
        }
    }

    /// <summary>
    /// Retrieves the MissionData for the given User/Mission pair.
    /// </summary>
    public MissionData GetMissionData(User user, Mission mission)
    {
        if (!user.Missions.ContainsKey(mission.Key))
        {
            InitializeMissionData(mission);
        }
        return user.Missions[mission.Key];
    }

    /// <summary>
    /// Retrieves the Progress value for a mission.
    /// </summary>
    public double GetProgress(User user, Mission mission)
    {
        MissionData missionData = GetMissionData(user, mission);
        return missionData.Progress;
    }

    /// <summary>
    /// Returns whether the mission is ready to be completed.
    /// </summary>
    public bool IsReadyToComplete(User user, Mission mission)
    {
        MissionData missionData = GetMissionData(user, mission);
        // HACK: free max bet mission is unusual in that the mission completes as we reach the time limit.
        return (missionData.Progress >= missionData.Goal && !missionData.Completed)
            || (mission is FreeMaxBetMission && IsReadyToFail(user, mission));
    }

    /// <summary>
    /// Returns whether the mission is completed.
    /// </summary>
    public bool IsCompleted(User user, Mission mission)
    {
        MissionData missionData = GetMissionData(user, mission);
        return missionData.Completed;
    }

    /// <summary>
    /// Returns whether the mission is ready to be failed, but may not be failed yet.
    /// This is also true if the mission is active!
    /// </summary>
    public bool IsReadyToFail(User user, Mission mission)
    {
        MissionData missionData = GetMissionData(user, mission);
        return mission.SpinLimit > 0 && missionData.SpinsCompleted >= mission.SpinLimit
            || mission.TimeLimit != TimeSpan.Zero && missionData.FirstSpinTime != DateTime.MinValue && (DateTime.Now - missionData.FirstSpinTime) >= mission.TimeLimit;
    }

    /// <summary>
    /// Returns whether the mission is failed.
    /// </summary>
    public bool IsFailed(User user, Mission mission)
    {
        MissionData missionData = GetMissionData(user, mission);
        if (!missionData.Failed && IsReadyToFail(user, mission))
        {
            missionData.Failed = true;
        }
        return missionData.Failed;
    }

    /// <summary>
    /// Add to the mission's progress.
    /// </summary>
    protected void AddProgress(User user, Mission mission, double progressAmount = 1)
    {
        MissionData missionData = GetMissionData(user, mission);

        if (missionData.Completed)
        {
            return;
        }

        double oldProgress = missionData.Progress;
        missionData.Progress = Math.Min(missionData.Progress + progressAmount, missionData.Goal);

        if (OnMissionProgress != null)
        {
            OnMissionProgress(mission, oldProgress, missionData.Progress);
        }
    }

    public void OnBet(double bet, string machineName, bool isInFreeSpin, bool isInBonus)
    {
        // keep track for other mission types that don't wait for spin results
        LastBet = bet;

        if (ActiveMission != null && ActiveMission.Machine == machineName)
        {
            AddProgressOnBet(ActiveMission, bet, isInFreeSpin, isInBonus);

            MissionData missionData = GetMissionData(UserManager.Instance.User, ActiveMission);
            if (missionData.FirstSpinTime == DateTime.MinValue)
            {
                missionData.FirstSpinTime = DateTime.Now;
            }
            if (!isInFreeSpin && !isInBonus)
            {
                missionData.SpinsCompleted++;
            }

            UpdateMissionLimit(ActiveMission, missionData);
            EnsureTimerRunning(missionData);
        }
    }

    public void EnsureTimerRunning(MissionData missionData)
    {
        if (TimerCoroutine == null && ActiveMission.TimeLimit != TimeSpan.Zero)
        {
            TimerCoroutine = UnityRunner.Instance.StartCoroutine(StartMissionTimer(ActiveMission, missionData));
        }
    }

    public void UpdateMissionLimit(Mission mission, MissionData missionData)
    {
        if (OnMissionLimitUpdated != null)
        {
            OnMissionLimitUpdated(mission, missionData);
        }
    }

    protected IEnumerator StartMissionTimer(Mission mission, MissionData missionData)
    {
        User user = UserManager.Instance.User;
        TimeSpan timeElapsed = DateTime.Now - missionData.FirstSpinTime;

        while (!missionData.Completed && !IsReadyToComplete(user, mission) && timeElapsed < mission.TimeLimit)
        {
            yield return new WaitForSeconds(0.1f);

            TimeSpan prevTimeElapsed = timeElapsed;
            timeElapsed = DateTime.Now - missionData.FirstSpinTime;

            double delta = (timeElapsed - prevTimeElapsed).TotalSeconds;
            if (mission is FreeMaxBetMission)
            {
                AddProgress(user, mission, delta);
            }
            UpdateMissionLimit(ActiveMission, missionData);
        }

        TimerCoroutine = null;

        // HACK: free max bet mission is unusual in that the mission completes as we reach the time limit.
        if (!missionData.Completed && !IsReadyToComplete(user, mission) && timeElapsed >= mission.TimeLimit)
        {
            missionData.Failed = true;

            SimpleMachineView machineView = UnityEngine.GameObject.FindObjectOfType<SimpleMachineView>();
            if (machineView.CanSpin() && !(ActiveMission is FreeMaxBetMission))
            {
                var operation = new MissionOnCompletionOperation(machineView, machineView.Root.Logic, UserManager.Instance.User);
                yield return UnityRunner.Instance.StartCoroutine(operation.Execute());
                if (machineView.ShouldExit)
                {
                    machineView.Root.UI_OnGotoLobby(this, new EventArgs());
                }
            }
        }
    }

    /// <summary>
    /// Called from OnBet() when the bet information becomes available.
    /// </summary>
    /// <param name="mission"></param>
    /// <param name="bet"></param>
    /// <param name="isInFreeSpin"></param>
    /// <param name="isInBonus"></param>
    protected void AddProgressOnBet(Mission mission, double bet, bool isInFreeSpin, bool isInBonus)
    {
        if (mission is SpinMission && !isInFreeSpin && !isInBonus)
        {
            AddProgress(UserManager.Instance.User, mission, 1);
        }
        
        // Only add progress for a max bet on spin, and do not add for free spins or bonus modes.
        if (mission is FreeMaxBetMission
            || (mission is MaxBetMission && bet >= mission.Bets.Last().BetAmount))
        {
            if (!isInFreeSpin && !isInBonus)
            {
                AddProgress(UserManager.Instance.User, mission, 1);
            }
        }
    }

    /// <summary>
    /// Called when spin results are available.
    /// </summary>
    public void OnSpinResult(Spin spin, SlotConfig config, ISlotMachine machine, bool isInFreeSpin)
    {
        double creditsEarned = spin.AllWinnings().SumResource("Credits");
        AddProgressForMissionOnSpinResult(ActiveMission, spin, config, machine, creditsEarned, isInFreeSpin);
    }

    protected void AddProgressForMissionOnSpinResult(Mission activeMission, Spin spin, SlotConfig config, ISlotMachine machine, double creditsEarned, bool isInFreeSpin)
    {
        if (activeMission == null || activeMission.Machine != config.Name)
        {
            return;
        }

        if (activeMission is WinCreditsMission && creditsEarned > 0)
        {
            WinCreditsMission.DuringType duringType = WinCreditsMission.DuringType.All;
            if (isInFreeSpin)
            {
                duringType = WinCreditsMission.DuringType.FreeSpin;
            }

            WinCreditsMission m = activeMission as WinCreditsMission;
            if (m.During == WinCreditsMission.DuringType.All || m.During == duringType)
            {
                AddProgress(UserManager.Instance.User, activeMission, creditsEarned);
            }
        }
        else if (activeMission is CollectSymbolsMission)
        {
            CollectSymbolsMission m = activeMission as CollectSymbolsMission;

            int hitCount = 0;

            if (m.OnlyOnWin)
            {
                List<SymbolWithPosition> countList = new List<SymbolWithPosition>();
                foreach (Winning winning in spin.Result.Winnings)
                {
                    if (winning is WinningLine)
                    {
                        WinningLine wl = winning as WinningLine;

                        foreach (SymbolWithPosition symbolWithPos in wl.GetWinningPaylineSymbols(true))
                        {
                            if (symbolWithPos.Symbol.Name == m.Symbol)
                            {
                                // was this symbol already counted on this spin?
                                if (!countList.Exists(prev => (prev.x == symbolWithPos.x && prev.y == symbolWithPos.y)))
                                {
                                    ++hitCount;
                                    countList.Add(symbolWithPos);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                MachineSymbols symbols = spin.Result.MachineSymbols;
                MachineMask mask = config.Paylines[0].DisabledMask;

                for (int reel = 0; reel < symbols.Count; reel++)
                {
                    for (int row = 0; row < symbols[reel].Count; row++ )
                    {
                        if (mask[reel][row])
                        {
                            continue;
                        }

                        if (symbols[reel][row].Name == m.Symbol)
                        {
                            ++hitCount;
                        }
                    }
                }
            }

            if (hitCount > 0)
            {
                AddProgress(UserManager.Instance.User, activeMission, hitCount);
            }
        }
        else if (activeMission is BreakChainsMission)
        {
            BreakingChainsSlotFeature feature = machine.GetFeature<BreakingChainsSlotFeature>();
            ChainsDisplayMechanic display = spin.Result.DisplayMechanics.FirstOrDefault(m => m is ChainsDisplayMechanic) as ChainsDisplayMechanic;
            if (feature != null && feature.ChainState != null && display != null && display.ChainsToBreak != null)
            {
                MissionData missionData = GetMissionData(UserManager.Instance.User, activeMission);
                // This must be saved before adding progress or the MissionData will be saved after the consumable chains have multiplied.
                missionData.ChainLayout = feature.ChainState.DeepCopy();
                AddProgress(UserManager.Instance.User, activeMission, display.ChainsToBreak.Count);
            }
        }
    }

    /// <summary>
    /// Called when bonus results are available.
    /// </summary>
    public void OnBonusResult(double creditsEarned, string machineName)
    {
        if (ActiveMission == null || ActiveMission.Machine != machineName)
        {
            return;
        }

        if (ActiveMission is WinCreditsMission && creditsEarned > 0)
        {
            WinCreditsMission m = ActiveMission as WinCreditsMission;
            if (m.During == WinCreditsMission.DuringType.All || m.During == WinCreditsMission.DuringType.Bonus)
            {
                AddProgress(UserManager.Instance.User, ActiveMission, creditsEarned);
            }
        }
    }
}
