/*
 * After a spin, grants rocket cards. The spin's winnings go to the rocket card manager first, and
 * spin cards by bet are granted only if none of the winnings produced a card.
 */
using System.Collections;
using Engine;

public class DropRocketCardOperation : MachineViewOperation
{
	private readonly Spin m_spin;
	private readonly User m_user;

	public DropRocketCardOperation(SimpleMachineView view, Spin spin, User user)
		: base(view)
	{
		m_spin = spin;
		m_user = user;
	}

	protected override IEnumerator Process()
	{
		RocketCardManager manager = RocketCardManager.Instance;
		if (m_user == null || m_spin == null || manager.Albums == null || !manager.IsFeatureEnabled())
		{
			yield break;
		}
		bool granted = false;
		foreach (Resource resource in m_spin.AllWinnings())
		{
			// The |= operator still passes every resource to the manager after the first grant.
			granted |= manager.ProcessRocketCardFromResourceGrant(resource);
		}
		if (!granted)
		{
			// The bet is truncated, e.g. 2.5 becomes 2.
			manager.GrantSpinRocketCards((int)m_spin.BetAmount);
		}
	}
}
