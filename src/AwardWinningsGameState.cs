public class AwardWinningsGameState : SlotsGameState
{
	public override void EnterState()
	{
		base.EnterState();
		if (GameLogic != null && GameLogic.UI != null && GameLogic.UI.CurrentSlotMachineUI != null)
		{
			GameLogic.UI.CurrentSlotMachineUI.UpdateCredits(User.Credits, false, false);
		}
		StateMachine.TransitionTo(new IdleGameState());
	}
}
