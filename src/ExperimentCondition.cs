/*
 * A condition that holds when the user's variant of a named experiment is in the allowed set.
 * IsValid reads the variant from the network config when IsNetwork is set, else from the user
 * manager.
 */
using System.Collections.Generic;

public class ExperimentCondition : Condition
{
	public const string ConfigKey = "Experiment";

	public ExperimentCondition(string name, HashSet<int> variants, bool isNetwork)
	{
		Name = name;
		Variants = variants;
		IsNetwork = isNetwork;
	}

	public string Name { get; private set; }

	public HashSet<int> Variants { get; private set; }

	public bool IsNetwork { get; private set; }

	public override bool IsValid()
	{
		int variant = IsNetwork ? Talvirio.NetworkConfig.Experiments.GetVariant(Name) : UserManager.Instance.GetExperiment(Name);
		return Variants.Contains(variant);
	}
}
