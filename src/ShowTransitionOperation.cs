using System.Collections;

public class ShowTransitionOperation : MachineOperation
{
	private bool m_finished;

	public ShowTransitionOperation(SimpleTransition transition, SimpleMachineFeature view = null, bool exitView = false)
	{
		Transition = transition;
		View = view;
		ExitView = exitView;
		Skippable = true;
		SkipBlock = true;
		AutoComplete = false;
	}

	public SimpleTransition Transition { get; private set; }
	public SimpleMachineFeature View { get; private set; }
	public bool ExitView { get; private set; }

	protected override IEnumerator Process()
	{
		// With no transition, or one without steps, there is nothing to show, so the operation
		// ends at once.
		if (Transition == null || Transition.Steps == null || Transition.Steps.Count == 0)
		{
			Complete();
			yield break;
		}
		Transition.gameObject.SetActive(true);
		// This is subscribed before Trigger, so a transition that ends inside Trigger is not
		// missed.
		Transition.OnComplete += OnTransitionComplete;
		Transition.Trigger();
		while (!m_finished)
		{
			yield return null;
		}
		Complete();
	}

	/// <summary>
	/// Skipping only hurries the transition. It returns false and leaves the operation running
	/// until the transition's end is seen.
	/// </summary>
	public override bool Skip()
	{
		if (Transition != null && !m_finished)
		{
			Transition.Skip();
		}
		return false;
	}

	private void OnTransitionComplete()
	{
		// Unsubscribing keeps a later run of the same transition from calling this operation
		// again.
		Transition.OnComplete -= OnTransitionComplete;
		Transition.gameObject.SetActive(false);
		m_finished = true;
	}

	protected override void OnSkippedOrCompleted()
	{
		// The root comes from the view, else from the transition. Without either, or without
		// logic, nothing changes.
		SimpleMachineRoot root = View != null ? View.Root : Transition != null ? Transition.Root : null;
		if (root == null || root.Logic == null)
		{
			return;
		}
		if (ExitView && View != null)
		{
			View.gameObject.SetActive(false);
			root.MainMachineView.gameObject.SetActive(true);
			return;
		}
		// Otherwise the view of the logic's current machine is shown if it is hidden.
		SimpleMachineFeature next = root.GetMachineViewForMachine(root.Logic.CurrentMachine);
		if (next != null && !next.gameObject.activeSelf)
		{
			next.gameObject.SetActive(true);
		}
		// One bonus game on screen at a time: a bonus that hands on to another one leaves.
		foreach (SimpleMachineRoot.SecondaryMachine other in root.SecondaryMachines)
		{
			if (next != null && next != root.MainMachineView && other.View != null && other.View != next && other.View.gameObject.activeSelf)
			{
				other.View.gameObject.SetActive(false);
			}
		}
	}
}
