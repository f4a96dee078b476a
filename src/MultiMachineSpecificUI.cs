using UnityEngine;
using Holoville.HOTween;

public class MultiMachineSpecificUI : BaseMachineSpecificUI
{
	public MultiStateImageButton SpinImageButton;
	public tk2dUIItem BetMaxButton;
	public tk2dUIItem InfoButton;
	public tk2dUIItem LobbyButton;
	public int NumberOfMachines = 1;

	public override void Init()
	{
		base.Init();
		
		BetMaxButton.OnUp += UI.UIMaxBet;
		LobbyButton.OnUp += UI.GotoLobby;
	}
	
    public override string GetType() { return "Classic"; }
	
    public override void UpdateBetText(double bet)
    {
        string betText = Util.CreditFormat(bet * NumberOfMachines, false, false, Util.DecimalFormat.NoDecimals);

        BetDisplay.text = betText;
        BetDisplay.Commit();
    }
	
	// States:
	// spin : button says spin and active
	// freespin : button says free spin and active
	// autospin : button says stop and is active
	public override void SetSpinButtonState(string state, string freeSpinText = "")
	{
        AutoSpinTextObject.SetActive(false);
        FreeSpinButtonText.gameObject.SetActive(false);
        SpinTextObject.SetActive(false);

        switch (state)
        {
            case BaseMachineSpecificUI.SPIN_BUTTON_STATE_DEFAULT:
				StartReenableSleep();
				SpinImageButton.SetState(0);
                break;
            case BaseMachineSpecificUI.SPIN_BUTTON_STATE_FREESPIN:
				// For some reason, Unity reset its value to 30.
				CancelReenableSleep();
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
				SpinImageButton.SetState(2);
                break;
            case BaseMachineSpecificUI.SPIN_BUTTON_STATE_AUTOSPIN:
				// For some reason, Unity reset its value to 30.
				CancelReenableSleep();
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
				SpinImageButton.SetState(1);
                break;
        }
	}
	
	public override void UpdateWin(double value, bool delta = false, bool instant = false, float manualTime = 0)
	{
		if (WinTween != null)
		{
			WinTween.Kill();
		}
		
		double newValue = 0;
		if (!delta)
		{
			newValue = value;
		}
		else
		{
			newValue = Win + value;
		}
		
		double time = UserManager.Instance.User.BetAmount;
        double multiple = newValue / time;
        if (multiple > 1.5)
        {
            time = newValue / 1.5;
        }
        
        if (newValue < Win || instant)
        {
            Win = newValue;
        }
        else
        {
            WinTween = new Sequence();
            WinTween.Append(HOTween.To(this, (float)time, new TweenParms().Prop("Win", new Holoville.HOTween.Plugins.Core.PlugDouble(newValue)).SpeedBased()));
            WinTween.Play();
        }
    }
	
	public override void UpdateBetButton(bool canIncrease, bool canDecrease)
	{
	}
	
	public override void UpdateCreditText(double credits)
	{
        CreditDisplay.text = Util.CreditFormat(credits, false, false, Util.DecimalFormat.NoDecimals);
    }
	
	public override void UpdateWinText(double win)
	{
        WinDisplay.text = Util.CreditFormat(win, false, false, Util.DecimalFormat.NoDecimals);
        WinDisplay.Commit();
    }
}
