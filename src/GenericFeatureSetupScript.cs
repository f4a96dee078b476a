/*
 * Base for feature setup scripts. It records the root and machine being set up, then calls
 * ModifyMachineScale, which does nothing unless overridden.
 */
using UnityEngine;

public class GenericFeatureSetupScript : MonoBehaviour {
	public GenericMachineRoot m_root;

	public GenericMachine m_machine;

	public virtual void SetupFeatureOnMachineRoot(GenericMachineRoot root) {
		m_root = root;
	}

	public virtual void SetupFeatureOnMachine(GenericMachineRoot root, GenericMachine machine) {
		m_root = root;
		m_machine = machine;
		ModifyMachineScale();
	}

	public virtual void ModifyMachineScale() {}
}
