using System;
using System.Collections.Generic;
using Engine;
using Talvirio;

/// <summary>
/// Passes only if every listed promotion matches ShouldHaveSeen. When ShouldHaveSeen is false, each
/// listed promotion must also not be currently active. An empty list passes.
/// </summary>
public class HasSeenPromotionEventsCondition : Condition
{
	public const string ConfigKey = "HasSeenPromotionEvents";
	
	public HasSeenPromotionEventsCondition (List<string> promoEventKeys, bool shouldHaveSeen) 
	{
		PromotionEvenKeys = promoEventKeys;
		ShouldHaveSeen = shouldHaveSeen;
	}
	
	public List<string> PromotionEvenKeys {
		get;
		set;
	}
	public bool ShouldHaveSeen {
		get;
		set;
	}
	
	public override bool IsValid ()
	{
		foreach (string promoEvent in PromotionEvenKeys)
		{
			if (UserManager.Instance.User.SeenPromotionalEvents.Contains (promoEvent) != ShouldHaveSeen)
			{
				// What the condition is looking for does not match (has seen/has not seen)
				return false;
			}
			
			// Unseen is not enough on its own: a promotion that is currently active also fails the
			// not-seen check.
			if(!ShouldHaveSeen && UserManager.Instance.User.ActivePromotionalEvents.Contains(promoEvent))
			{
				return false;
			}
		
		}
		return true;
		
	}
	
	
}
