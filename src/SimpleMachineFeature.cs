using Engine;
using UnityEngine;

public class SimpleMachineFeature : MonoBehaviour
{
	protected virtual void OnEnable()
	{
	}

	protected virtual void OnQueueEmpty()
	{
	}

	public virtual void Init(ISlotMachine machine, SimpleMachineRoot root)
	{
	}

	public virtual void PostRootInit()
	{
	}

	public virtual void PrepForSpin()
	{
	}

	public virtual void DoSpin(FeatureActionResult spin)
	{
	}

	public virtual void FlushBackgroundQueue()
	{
	}

	public virtual bool CanSpin()
	{
		return true;
	}
}
