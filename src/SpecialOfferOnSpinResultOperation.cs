using System.Collections;
using Engine;

public class SpecialOfferOnSpinResultOperation : MachineViewOperation
{
	private readonly User m_user;

	public SpecialOfferOnSpinResultOperation(SimpleMachineView view, User user)
		: base(view)
	{
		m_user = user;
		Skippable = false;
	}

	// A spin that leaves the player short of the bet opens the special deal, when one is on.
	protected override IEnumerator Process()
	{
		if (m_user == null || m_user.Credits >= m_user.BetAmount)
		{
			yield break;
		}
		SpecialOffer offer = SpecialOfferManager.Instance.GetActiveOffer<SpecialDealTrigger, TriggerParams>(new TriggerParams());
		if (offer == null)
		{
			yield break;
		}
		IEnumerator load = SpecialOfferDialog.LoadSpecialOfferDialog(offer);
		while (load.MoveNext())
		{
			yield return load.Current;
		}
	}
}
