/*
 * Adds a SymbolCallOutComponent to the machine. Its sound is the root's audio reference named
 * symbolCallOut_uc, routed through the audio manager's SFX mixer group.
 */
using UnityEngine;
using Engine;

public class SymbolCallOutFeatureSetupScript : GenericFeatureSetupScript
{
	public SymbolCallOutFeatureSetupScript() : base()
	{
	}
	
	public override void SetupFeatureOnMachineRoot(GenericMachineRoot root)
	{
		base.SetupFeatureOnMachineRoot(root);
	}
	
	public override void SetupFeatureOnMachine(GenericMachineRoot root, GenericMachine machine)
	{
		base.SetupFeatureOnMachine(root, machine);
		
		var symbol_call_out_uc = root.AudioReferences.Get("symbolCallOut_uc");

		var SymbolCallOutComponent = machine.gameObject.AddComponent<SymbolCallOutComponent>();
		SymbolCallOutComponent.SFX = symbol_call_out_uc;
		SymbolCallOutComponent.MixerGroup = SlotsAudioManager.Instance.GetMixerGroup("SFX");
	}
}
