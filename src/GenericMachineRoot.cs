using System.Collections.Generic;

// A machine root whose machines are generic machines with feature setup scripts: the scripts add their features before the machines start.
public class GenericMachineRoot : SimpleMachineRoot
{
	public List<GenericFeatureSetupScript> MachineFeatures;

	public override void Start()
	{
		SetupFeatures(MachineFeatures, MainMachineView as GenericMachine);
		if (SecondaryMachines != null)
		{
			foreach (SecondaryMachine machine in SecondaryMachines)
			{
				SetupFeatures(machine.MachineFeatures, machine.View as GenericMachine);
			}
		}
		base.Start();
	}

	private void SetupFeatures(List<GenericFeatureSetupScript> features, GenericMachine machine)
	{
		if (features == null || machine == null)
		{
			return;
		}
		foreach (GenericFeatureSetupScript feature in features)
		{
			if (feature != null)
			{
				feature.SetupFeatureOnMachineRoot(this);
				feature.SetupFeatureOnMachine(this, machine);
			}
		}
	}
}
