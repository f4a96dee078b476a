using System;

public class IdleGameState : SlotsGameState
{
	public override void EnterState()
	{
		base.EnterState();
		View.OnSpin += View_OnSpin;
		if (SlotsStateMachine.Autospinning)
		{
			View.AddTimerEntry(0.5f, () =>
			{
				if (Active && SlotsStateMachine.Autospinning)
				{
					View.Spin();
				}
			});
		}
	}

	public override void ExitState()
	{
		View.OnSpin -= View_OnSpin;
		base.ExitState();
	}

	private void View_OnSpin(object sender, EventArgs e)
	{
		if (!SlotMachine.CanSpin(User.BetAmount, User))
		{
			SlotsStateMachine.Autospinning = false;
			View.RaiseCannotAffordSpin();
			return;
		}
		View.StopAnimations(false);
		// The win counter starts each spin from none, as the machine's entry shows it; the free spins add up their wins.
		if (!(SlotsStateMachine is AutoSpinSlotsStateMachine))
		{
			GameLogic.UI.CurrentSlotMachineUI.UpdateWin(0, false, true);
		}
		LastSpin = SlotMachine.Spin(User.BetAmount, User, null);
		// The free spins' counter shows those left after this one.
		foreach (FreeSpinAmountTarget counter in View.GetComponentsInChildren<FreeSpinAmountTarget>())
		{
			counter.SetAmount(User.GetResource("FreeSpin").Count);
		}
		View.SpinningStarted();
		View.StartSpinningAllReels();
		StateMachine.TransitionTo(new StopSpinningGameState());
	}
}
