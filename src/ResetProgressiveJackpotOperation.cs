/*
 * Resets the user's progressive jackpot for this machine and the given tier, then plays the UI's
 * jackpot-win handling. Completion waits for that handling to finish.
 */
using System.Collections;
using Assets.SlotMachineLogic;
using UnityEngine;

public class ResetProgressiveJackpotOperation : MachineViewOperation
{
    private readonly string m_jackpotTier;

    public ResetProgressiveJackpotOperation(SimpleMachineView view, string jackpotTeir) : base(view)
    {
        Skippable = false;
        SkipBlock = true;
        AutoComplete = false;
        m_jackpotTier = jackpotTeir;
    }

    /// <summary>
    /// Processes the jackpot reset
    /// </summary>
    protected override IEnumerator Process()
    {
        // The reset runs before the null checks on the UI chain, so the jackpot is cleared even
        // when no UI is available to show the win.
        UserManager.Instance.User.ResetJackpot(View.Root.GetMachineName(), m_jackpotTier);
               
        // trigger a win celebration
        if (View != null && View.Root != null && View.Root.UI != null && View.Root.UI.CurrentSlotMachineUI != null)
            View.Root.UI.CurrentSlotMachineUI.ResetProgressiveJackpotWin(Complete);
        else
            Complete();
        
        yield break;
    }
}
