/*
 * Passes each spin result to the mission manager, with the machine, the base operation's Config
 * and whether free spins are active, then completes in the same step.
 */
using System.Collections;
using Assets.SlotMachineLogic;
using Engine;
using UnityEngine;

public class MissionOnSpinResultOperation : MachineViewOperation
{
    public MissionOnSpinResultOperation(SimpleMachineView view, SlotLogic logic, Spin spin, User user) : base(view)
    {
        Skippable = false;
        AutoComplete = false;
        View = view;
        Logic = logic;
        Spin = spin;
        User = user;
    }

    #region Implementation
    private Engine.Spin Spin;
    private Engine.User User;
    private DialogView ChallengeDialog;
    private SimpleMachineView View;
    private SlotLogic Logic;
    #endregion

    /// <summary>
    /// Processes the mission update with the spin result
    /// </summary>
    protected override IEnumerator Process()
    {
        // Complete is called before yield break, so this operation never spans more than one step
        // of the coroutine.
        MissionManager.Instance.OnSpinResult(Spin, Config, View.Machine, Logic.IsInFreeSpin());
        Complete();

        yield break;
    }
}
