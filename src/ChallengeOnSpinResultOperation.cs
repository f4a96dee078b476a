/*
 * A non-skippable machine step that passes a spin result to the challenge manager, then refreshes
 * the slot machine UI's challenge display if one is showing.
 */
using System.Collections;
using Engine;

public class ChallengeOnSpinResultOperation : MachineViewOperation
{
	private readonly Spin m_spin;
	private readonly User m_user;

	public ChallengeOnSpinResultOperation(SimpleMachineView view, Spin spin, User user)
		: base(view)
	{
		m_spin = spin;
		m_user = user;
		Skippable = false;
	}

	protected override IEnumerator Process()
	{
		// Without a spin or a user the step does nothing.
		if (m_spin == null || m_user == null)
		{
			yield break;
		}
		ChallengeManager.Instance.OnSpinResult(m_spin, Config, View.Root.UI);
		if (View.Root.UI.CurrentSlotMachineUI != null)
		{
			View.Root.UI.CurrentSlotMachineUI.UpdateChallengeUI();
		}
	}
}
