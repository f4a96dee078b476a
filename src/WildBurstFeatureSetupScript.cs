/*
 * Adds a WildBurstFeatureView to the machine, gives it the root's transition named WildBurst, and
 * sets its spawn interval to zero.
 */
using UnityEngine;
using Engine;

public class WildBurstFeatureSetupScript : GenericFeatureSetupScript
{
	public WildBurstFeatureSetupScript() : base()
	{
	}
	
	public override void SetupFeatureOnMachineRoot(GenericMachineRoot root)
	{
		base.SetupFeatureOnMachineRoot(root);
	}
	
	public override void SetupFeatureOnMachine(GenericMachineRoot root, GenericMachine machine)
	{
		base.SetupFeatureOnMachine(root, machine);
		
		var burstTransition = root.FindTransition("WildBurst", true);
	
		var wildBurstComponent = machine.gameObject.AddComponent<WildBurstFeatureView>(); 
		
		wildBurstComponent.BurstTransition = burstTransition;
		wildBurstComponent.SpawnInterval = 0;
	}
}
