/*
 * Settles the active mission after a spin on a mission machine, and does nothing unless a mission
 * is active and the current UI is a MissionMachineSpecificUI. A mission that is ready to complete
 * or already completed plays the completion effect, waits, completes and flags the feature to
 * exit. A failed mission first offers an energy-paid extension through AskForEnergy; if nothing is
 * bought, it plays the failure effect and flags exit. During free spins, both outcomes only show a
 * keep-spinning message. ExtendMission moves the spin count or start time back so part of the
 * limit is available again.
 */
using System;
using System.Collections;
using Engine;
using UnityEngine;
using Assets.SlotMachineLogic;

public class MissionOnCompletionOperation : MachineOperation
{
    public MissionOnCompletionOperation(SimpleMachineFeature feature, SlotLogic logic, Engine.User user)
    {
        Skippable = false;
        SkipBlock = true;
        AutoComplete = false;
        Feature = feature;
        Logic = logic;
        User = user;
    }

    #region Implementation
    /// <summary>
    /// Spin and ChallengeDialog are declared but not set or read in this class.
    /// </summary>
    private Engine.Spin Spin;
    private Engine.User User;
    private DialogView ChallengeDialog;
    private SimpleMachineFeature Feature;
    private SlotLogic Logic;
    /// <summary>
    /// Set only by the dialog's unlock callback in AskForEnergy. Process reads it after that
    /// coroutine returns to decide between the failure effect and carrying on.
    /// </summary>
    private bool PurchasedExtension;
    #endregion

    /// <summary>
    /// Processes the mission completion
    /// </summary>
    protected override IEnumerator Process()
    {
        Mission mission = MissionManager.Instance.ActiveMission;

        // The type check guards the cast below, so other machine UIs skip straight to Complete.
        if (mission != null && Feature.Root.UI.CurrentSlotMachineUI is MissionMachineSpecificUI)
        {
            MissionMachineSpecificUI machineUI = Feature.Root.UI.CurrentSlotMachineUI as MissionMachineSpecificUI;

            // The completion branch is checked before the failure branch, so a mission that
            // reports both ready and failed is treated as completed.
            if (MissionManager.Instance.IsReadyToComplete(User, mission) || MissionManager.Instance.IsCompleted(User, mission))
            {
                // Free spins defer the outcome. Nothing is completed or exited here, so the same
                // checks run again on a later spin.
                if (Logic.IsInFreeSpin())
                {
                    machineUI.ShowMissionKeepSpinningText();
                }
                else
                {
                    machineUI.FireMissionCompletionVFX();
                    // The four-second wait lets the completion effect play before the mission is
                    // completed and the feature is told to exit.
                    yield return new WaitForSeconds(4f);
                    MissionManager.Instance.CompleteActiveMission();
                    Feature.ShouldExit = true;
                }
            }
            else if (MissionManager.Instance.IsFailed(User, mission))
            {
                if (Logic.IsInFreeSpin())
                {
                    machineUI.ShowMissionKeepSpinningText();
                }
                else
                {
                    // if the mission is failed, ask if the player wants to spend energy to extend the limit
                    if (!(mission is FreeMaxBetMission))
                        yield return UnityRunner.Instance.StartCoroutine(AskForEnergy());

                    // A FreeMaxBetMission never opens the dialog, so for it PurchasedExtension
                    // stays false and the failure path always runs.
                    if (!PurchasedExtension)
                    {
                        machineUI.FireMissionFailureVFX();
                        yield return new WaitForSeconds(4f);
                        Feature.ShouldExit = true;
                    }
                }
            }
        }

        // Completion is explicit because AutoComplete is false in the constructor. Every branch,
        // including the no-mission case, reaches this call.
        Complete();
    }

    /// <summary>
    /// Asks the user for energy for a little more time
    /// </summary>
    protected IEnumerator AskForEnergy()
    {
        // The coroutine returns once an extension is bought, or once the dialog manager has no
        // current or queued dialogs. Leaving every dialog without buying ends it with
        // PurchasedExtension still false.
        DialogManager dialogManager = Feature.Root.UI.DialogManager;

        // create the dialog asking to spend energy for time
        Action showEnergySpendDialog = null;
        // The lambda is declared before it is assigned so it can pass itself as
        // onPurchaseComplete. The dialog is then re-created and re-queued after a purchase
        // completes, rather than closing the flow.
        showEnergySpendDialog = () =>
        {
            SpendEnergyDialog spendDialog = dialogManager.CreateDialog<SpendEnergyDialog>("SpendEnergyDialog", "DialogPrefabs/");

            if (spendDialog != null)
            {
                Mission mission = MissionManager.Instance.ActiveMission;
                MissionData data = MissionManager.Instance.GetMissionData(User, mission);

                // Spins are extended only when the mission has a spin limit and has used all of
                // it. Any other failure is treated as running out of time. ExtendMission uses the
                // same test.
                bool shouldExtendSpins = mission.SpinLimit > 0 && data.SpinsCompleted >= mission.SpinLimit;
                string dialogTypeKey = shouldExtendSpins ? "purchaseExtendSpinsDialog" : "purchaseExtendTimeDialog";
                string spendTitle = shouldExtendSpins ? "Out of Spins" : "Out of Time";
                string defaultMessage = string.Format("Do you want a {0} to complete this mission?", shouldExtendSpins ? "few more\nspins" : "little more\ntime");
                // The {0} at the front is left unformatted here; only the spins/time word is
                // filled in.
                string spendMessage = "Purchase {0} Energy to get more\n" + string.Format("{0} to complete this mission?", shouldExtendSpins ? "spins" : "time");

                // The unlock callback extends the mission, raises the energy cost for the next
                // extension, and sets the flag that ends the WaitUntil below.
                spendDialog.Init(MissionUtil.CurrentEnergyCost,
                             dialogTypeKey,
                             spendTitle,
                             defaultMessage,
                             spendMessage,
                             onUnlock: () =>
                             {
                                 ExtendMission(mission, data);
                                 PurchasedExtension = true;
                                 MissionUtil.IncrementCurrentEnergyCost();
                             },
                             onPurchaseComplete: showEnergySpendDialog);
                dialogManager.Queue(spendDialog, false);
            }
        };

        // The first dialog is queued here; the callbacks above handle any later ones.
        showEnergySpendDialog();

        // This is polled every frame until the flag is set or every dialog is gone.
        yield return new WaitUntil(() =>
        {
            // exit when the user decides, or the dialog queue is empty
            return PurchasedExtension || (dialogManager.GetCurrentDialogs().Count == 0 && dialogManager.GetQueuedDialogs().Count == 0);
        });
    }

    /// <summary>
    /// Extends the time of the active mission
    /// </summary>
    protected void ExtendMission(Mission mission, MissionData missionData)
    {
        // EnergyExtendRatio sets what fraction of the limit is given back, in both the spin and
        // the time branch.
        MissionAppConfig config = PlatformConstants.GetConfig<MissionAppConfig>();
        double extendRatio = config.EnergyExtendRatio;

        if (mission.SpinLimit > 0 && missionData.SpinsCompleted >= mission.SpinLimit)
        {
            // With a SpinLimit of 50 and a ratio of 0.2, SpinsCompleted becomes round(0.8 × 50) =
            // 40, leaving 10 spins. The count is set outright, not reduced by a step.
            missionData.SpinsCompleted = (int)Math.Round((1.0 - extendRatio) * mission.SpinLimit);
            MissionManager.Instance.UpdateMissionLimit(mission, missionData);
        }
        else
        {
            // With a 600-second TimeLimit and a ratio of 0.25, FirstSpinTime is set to now minus
            // 450 seconds, so 150 seconds remain. The timer is then restarted if it had stopped.
            missionData.FirstSpinTime = DateTime.Now - TimeSpan.FromSeconds((1.0 - extendRatio) * mission.TimeLimit.TotalSeconds);
            MissionManager.Instance.EnsureTimerRunning(missionData);
        }
        // The failed flag is cleared so the next completion check does not fail the mission again
        // at once.
        missionData.Failed = false;
        // The user data is saved right away so the extension is kept along with the raised energy
        // cost.
        UserManager.Instance.Save(true);
    }
}
