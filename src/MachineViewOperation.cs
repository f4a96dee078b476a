/*
 * An operation tied to a machine view; Config is null when the view or its machine is missing.
 */
using Engine;

public class MachineViewOperation : MachineOperation
{
	public MachineViewOperation(SimpleMachineView view)
	{
		View = view;
	}

	public SimpleMachineView View { get; protected set; }

	protected SlotConfig Config
	{
		get { return View != null && View.Machine != null ? View.Machine.Config : null; }
	}
}
