using System;
using Engine;
using Talvirio;

/// <summary>
/// Passes when FeatureName's presence in the user's active promotional events matches IsActive.
/// When IsActive is true the event must be active; when it is false it must be absent.
/// </summary>
public class FeatureEventActiveCondition : Condition
{
	public const string ConfigKey = "FeatureEventActive";
	
	public FeatureEventActiveCondition (string featureName, bool isActive) 
	{
		FeatureName = featureName;
		IsActive = isActive;
	}
	
	public string FeatureName
	{
		get;
		private set;
	}
	
	public bool IsActive
	{
		get;
		private set;
	}
	
	public override bool IsValid ()
	{
		if (IsActive)
			return UserManager.Instance.User.ActivePromotionalEvents.Contains (FeatureName);
		return !UserManager.Instance.User.ActivePromotionalEvents.Contains (FeatureName);
	}
}
