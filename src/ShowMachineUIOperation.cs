/// <summary>
/// Shows or hides the current slot machine UI when the operation is skipped or completes. It does
/// nothing if there is no UILogic or slot machine UI.
/// </summary>
public class ShowMachineUIOperation : MachineOperation
{
	private bool Visible { get; set; }

	public ShowMachineUIOperation(bool visible)
	{
		base.Skippable = true;
		Visible = visible;
	}

	protected override void OnSkippedOrCompleted()
	{
		UILogic uILogic = UnityEngine.Object.FindObjectOfType<UILogic>();
		if (uILogic == null || uILogic.CurrentSlotMachineUI == null)
		{
			return;
		}
		uILogic.CurrentSlotMachineUI.gameObject.SetActive(Visible);
	}
}
