using Engine;

public class SlotsStateMachine : ScreenStateMachine
{
	public SlotsStateMachine(ISlotMachine machine, User user, SlotMachineView view, GameLogic ui)
		: base(machine, user, view, ui)
	{
		// The bonus round won plays on the bonus screen; back on these reels, the state that waited goes on.
		view.OnBonusRound += (sender, e) => ui.Transition(TransitionTarget.Bonus, TransitionType.FadeBlack, null);
		// The machine's UI asks to leave (its back button, the menu's map): the lobby loads.
		if (view.IsPrimarySlot)
		{
			ui.OnGotoLobby += (sender, e) => ui.LoadLobby();
		}
		// The free spins won play on the free-spin reels, after the pick that shows how many there are.
		view.OnFreeSpin += (sender, e) => ui.Transition(TransitionTarget.FreeSpinSlot, TransitionType.FadeBlack, new PickRewardTransitionDialog { PickedValue = user.GetResource("FreeSpin").Count.ToString() });
		ui.TransitionComplete += (sender, e) =>
		{
			if (ui.CurrentScreen == view && CurrentState is WaitGameState)
			{
				view.RaiseWaitComplete();
			}
			// On the free-spin reels, the spins go by themselves until none is left.
			else if (ui.CurrentScreen == view && this is AutoSpinSlotsStateMachine)
			{
				Autospinning = true;
				if (CurrentState is IdleGameState)
				{
					TransitionTo(new IdleGameState());
				}
			}
		};
	}

	public new SlotMachineView View
	{
		get { return (SlotMachineView)base.View; }
	}

	public Spin LastSpin { get; set; }

	public bool Autospinning { get; set; }

	// The credits that the free spins have won so far.
	public double Winnings { get; set; }
}
