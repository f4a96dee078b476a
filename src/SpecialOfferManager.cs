/*
 * A lazily created singleton list of offers. GetActiveOffer returns the first offer, in the order
 * added, whose trigger is a T that accepts the params, whose conditions hold and whose cool-down
 * has passed, and stores it as LastActiveOffer. It does not stamp LastViewed, so the cool-down
 * starts only when the caller sets it.
 */
using System;
using System.Collections.Generic;

public class SpecialOfferManager
{
	private static SpecialOfferManager instance;

	public static SpecialOfferManager Instance
	{
		get { return instance ?? (instance = new SpecialOfferManager()); }
	}

	private readonly List<SpecialOffer> m_offers = new List<SpecialOffer>();

	public SpecialOffer LastActiveOffer { get; private set; }

	public void ResetOffers()
	{
		m_offers.Clear();
		LastActiveOffer = null;
	}

	public void AddOffer(SpecialOffer offer)
	{
		m_offers.Add(offer);
	}

	public SpecialOffer GetActiveOffer<T, U>(U triggerParams)
		where T : Trigger
		where U : TriggerParams
	{
		foreach (SpecialOffer offer in m_offers)
		{
			if (!(offer.Trigger is T) || !offer.Trigger.IsValid(triggerParams) || !Condition.AreConditionsValid(offer.Conditions))
			{
				continue;
			}
			// With a one-hour cool-down, an offer viewed 40 minutes ago is skipped and the search
			// moves on to later offers.
			if (DateTime.UtcNow - offer.LastViewed < offer.CoolDown)
			{
				continue;
			}
			LastActiveOffer = offer;
			return offer;
		}
		return null;
	}
}
