/*
 * Everything is fixed at construction except LastViewed, which the manager checks against
 * CoolDown. Null module and condition lists become empty, and a null prefab name becomes
 * SpecialDealDialog for a special deal trigger and SpecialOfferDialog for any other trigger.
 */
using System;
using System.Collections.Generic;

// An offer of a purchase package with extra credits, shown when its trigger fires and its conditions hold, at most once per cool-down.
public class SpecialOffer
{
	public SpecialOffer(string key, string imageURL, float percentageDiscount, List<IModuleDataObject> resourceGrantModules, List<Condition> conditions,
		Trigger trigger, string packageName, string prefabName, string oldPriceFormat, string newPriceFormat, bool ignoreVIPLogic, TimeSpan coolDown,
		int duration, int offerVersion)
	{
		Key = key;
		ImageURL = imageURL;
		PercentageDiscount = percentageDiscount;
		ResourceGrantModules = resourceGrantModules ?? new List<IModuleDataObject>();
		Conditions = conditions ?? new List<Condition>();
		Trigger = trigger;
		PackageName = packageName;
		PrefabName = prefabName ?? (trigger is SpecialDealTrigger ? "SpecialDealDialog" : "SpecialOfferDialog");
		OldPriceFormat = oldPriceFormat;
		NewPriceFormat = newPriceFormat;
		IgnoreVIPLogic = ignoreVIPLogic;
		CoolDown = coolDown;
		Duration = duration;
		OfferVersion = offerVersion;
	}

	public string Key { get; private set; }
	public string ImageURL { get; private set; }
	public float PercentageDiscount { get; private set; }
	public List<IModuleDataObject> ResourceGrantModules { get; private set; }
	public List<Condition> Conditions { get; private set; }
	public Trigger Trigger { get; private set; }
	public string PackageName { get; private set; }
	public string PrefabName { get; private set; }
	public string OldPriceFormat { get; private set; }
	public string NewPriceFormat { get; private set; }
	public bool IgnoreVIPLogic { get; private set; }
	public TimeSpan CoolDown { get; private set; }
	// Minutes that a special deal stays open once shown.
	public int Duration { get; private set; }
	public int OfferVersion { get; private set; }
	/// <summary>
	/// It is compared with DateTime.UtcNow, so it must be set in UTC; left unset it is
	/// DateTime.MinValue, which clears any realistic cool-down.
	/// </summary>
	public DateTime LastViewed { get; set; }
}
