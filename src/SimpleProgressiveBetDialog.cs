/*
 * Offers two opening bets on a progressive-jackpot machine. One is the machine's configured
 * qualifying minimum. The other is the first default bet for the player's level.
 * ShouldShowBetSelect decides up front whether the choice is needed, and Init wires the buttons
 * and fills their labels. Either button goes through HandleBetPress, which pushes the chosen
 * amount to the user, the machine UI and any GameLogic, then closes the dialog. Update does
 * nothing until Init has set the machine name.
 */
using UnityEngine;
using Engine;
using System.Collections.Generic;
using Holoville.HOTween;

public class SimpleProgressiveBetDialog : DialogView
{
    public tk2dUIItem QualifyingBtn;
    public tk2dUIItem NonQualifyingBtn;
    public tk2dTextMesh GrandJackpotText;

    private double m_qualifyingBetAmount;
    private double m_nonQualifyingBetAmount;
    private string m_machineName;

    private BaseMachineSpecificUI m_machineUI;
    private ProgressiveJackpotConfig m_machineProgressiveJackpotConfig;

    public SimpleProgressiveBetDialog()
    {
    }

    public void Init(SlotConfig slotConfig, BaseMachineSpecificUI machineUI)
    {
        m_machineName = slotConfig.Name;
        m_machineUI = machineUI;
        // Init uses this config below without checking it, so it expects a machine for which
        // ShouldShowBetSelect found a progressive config.
        m_machineProgressiveJackpotConfig = GameConfig.Instance.GetProgressiveConfigForMachine(m_machineName);

        QualifyingBtn.OnDown += QualifyingButonClicked;
        NonQualifyingBtn.OnDown += NonQualifyingClicked;

        StatsManager.Instance.LogEvent("ProgressiveBetSelectDialogView", new Dictionary<string, object>() { { "Machine", m_machineName } });

        List<Bet> defaultBets = Util.GetBets(UserManager.Instance.User.Level.LevelNum, slotConfig);

        // The first default bet for the player's level becomes the non-qualifying offer; an empty
        // bet list would throw here.
        m_nonQualifyingBetAmount = defaultBets[0].BetAmount;
        m_qualifyingBetAmount = m_machineProgressiveJackpotConfig.MinBet;

        // {0:n0} rounds to a whole number with group separators, e.g. 2500 shows as 2,500 under a
        // comma-grouping culture.
        QualifyingBtn.GetComponentInChildren<tk2dTextMesh>().text = string.Format("{0:n0}", m_qualifyingBetAmount);
        NonQualifyingBtn.GetComponentInChildren<tk2dTextMesh>().text = string.Format("{0:n0}", m_nonQualifyingBetAmount);
    }

    private void QualifyingButonClicked()
    {
        StatsManager.Instance.LogEvent("ProgressiveBetSelectDialog", new Dictionary<string, object>() { { "QualifyingBet", true }, { "Machine", m_machineName }, { "Amount", m_qualifyingBetAmount } });

        HandleBetPress(m_qualifyingBetAmount);

        // The toaster is shown after HandleBetPress has already closed this dialog.
        m_machineUI.ShowGreenProgressiveToaster();

    }

    private void NonQualifyingClicked()
    {
        StatsManager.Instance.LogEvent("ProgressiveBetSelectDialog", new Dictionary<string, object>() { { "QualifyingBet", false }, { "Machine", m_machineName }, { "Amount", m_qualifyingBetAmount } });

        HandleBetPress(m_nonQualifyingBetAmount);

        // The red toaster receives the qualifying minimum, not the bet just chosen.
        m_machineUI.ShowRedProgressiveToaster(m_qualifyingBetAmount);
    }

    private void HandleBetPress(double num)
    {
        // The same amount goes to three places: the user's saved bet, the machine UI and, when one
        // exists in the scene, the GameLogic's live bet.
        UserManager.Instance.SetBet(num);
        m_machineUI.Bet = num;

        GameLogic logic = GameObject.FindObjectOfType<GameLogic>();
        if (logic != null)
            logic.Bet = num;

        m_machineUI.ModifyProgressiveUI(true);

        Close();
    }

    private void Update()
    {
        if (GrandJackpotText == null)
            return;

        if (m_machineName == null)
            return;

        // The grand jackpot label is polled every frame, but only for machines with a positive
        // cap, and shown with two decimals.
        if (m_machineProgressiveJackpotConfig.GrandJackpotCap > 0)
        {
            GrandJackpotText.text = string.Format("{0:n2}", UserManager.Instance.User.GetJackpot(m_machineName, "GrandJackpot", 0));
        }

    }

    /// <summary>
    /// Checks if the progressive bet dialog should be shown because the default bet is below the qualifying minimum
    /// </summary>
    public static bool ShouldShowBetSelect(SlotConfig slotConfig)
    {
        // Returns true only when a progressive config exists and the default bet is strictly below
        // MinBet, e.g. 500 against 1000 gives true, while 1000 against 1000 gives false.
        ProgressiveJackpotConfig progressiveConfig = GameConfig.Instance.GetProgressiveConfigForMachine(slotConfig.Name);

        if (progressiveConfig == null)
            return false;

        double defaultBetAmount = UserManager.Instance.GetDefaultBet(slotConfig);
        if (defaultBetAmount < progressiveConfig.MinBet)
            return true;
        else
            return false;

    }

}
