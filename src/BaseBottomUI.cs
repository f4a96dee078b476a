using UnityEngine;

public abstract class BaseBottomUI : MonoBehaviour
{
	public virtual void ResetLastWinBox()
	{
	}

	public virtual void LastWinBoxWinnings()
	{
	}

	public virtual void LastWinBoxLastPaid()
	{
	}

	public virtual void EnterSecondaryMachineUpdateWinBoxLabel()
	{
	}

	public virtual void ExitSecondaryMachineUpdateWinBoxLabel()
	{
	}

	public virtual void SetSpinButtonState(string state, string freeSpinText = "", double bet = 0)
	{
	}

	public virtual void StartUpdateCreditsAnimations(double amount, bool isSecondaryMachine)
	{
	}

	public virtual void InitOverrideUI(BaseMachineSpecificUI baseUI, string infoText, GenericMachineBuilder builder = null)
	{
	}

	public virtual void StopUpdateCreditsAnimations()
	{
	}

	public virtual void AddWinAnimationToQueue(SimpleMachineView view, MachineOperationQueue queue, float pauseTime)
	{
	}

	public virtual void UpdateBetDisplay(string text)
	{
	}

	public virtual void UpdateWinDisplay(string text)
	{
	}

	public abstract bool HasSpecificMachineScale();

	public abstract Vector3 GetSpecificMachineScale(SimpleMachineRoot.ScaleOptions scales);

	public abstract Vector3 GetSpecificMachinePosition(SimpleMachineRoot.ScaleOptions scales);

	public abstract bool HasSpecificWinAnimation();
}
