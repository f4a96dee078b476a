using Engine;

public class SlotsStateMachine : ScreenStateMachine
{
	public SlotsStateMachine(ISlotMachine machine, User user, SlotMachineView view, GameLogic ui)
		: base(machine, user, view, ui)
	{
		// The bonus round won plays on the bonus screen; back on these reels, the state that waited goes on.
		view.OnBonusRound += (sender, e) => ui.Transition(TransitionTarget.Bonus, TransitionType.FadeBlack, null);
		ui.TransitionComplete += (sender, e) =>
		{
			if (ui.CurrentScreen == view && CurrentState is WaitGameState)
			{
				view.RaiseWaitComplete();
			}
		};
	}

	public new SlotMachineView View
	{
		get { return (SlotMachineView)base.View; }
	}

	public Spin LastSpin { get; set; }

	public bool Autospinning { get; set; }
}
