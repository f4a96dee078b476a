/*
 * Per-machine bonus feature attached to promotion events. It adds a feature name and drop and hit
 * rates to the machine list that BaseMultiMachineModifier parses. It also exposes empty virtual
 * hooks for UI setup and for each spin stage, which subclasses such as MatchXBonusFeatureModifier
 * override.
 */
using System.Collections.Generic;
using Engine;

public class BaseBonusFeatureModifier : BaseMultiMachineModifier
{
	public BaseBonusFeatureModifier(List<object> machines, string featureName, double dropRate, double hitRate) : base(machines)
	{
		FeatureName = featureName;
		DropRate = dropRate;
		HitRate = hitRate;
	}

	public string FeatureName { get; set; }
	public double DropRate { get; set; }
	public double HitRate { get; set; }

	//to be overriden
	public virtual string GetBonusType()
	{
		// Subclasses return their own config key here; this default is what a modifier reports
		// when it does not override.
		return "Base";
	}
	
	public virtual void PlayBonusFeature(SimpleMachineView view, Spin spin)
	{
	}

	public virtual void LoseBonusFeature(SimpleMachineView view, Spin spin)
	{
	}

	public virtual void InitUI(SimpleMachineRoot root)
	{
	}
	
	public virtual void StartBonusFeature(SimpleMachineView view)
	{
	}
	
	public virtual void PrespinBonusFeature(SimpleMachineView view, Spin spin)
	{
	}
	
	public virtual void PrestopBonusFeature(SimpleMachineView view, Spin spin)
	{
	}

	public float WinAnimationTime;

	public float LoseAnimationTime;
}
