/*
 * Adds an ExpandingWildFeatureView to the machine's object during feature setup and hands it the
 * reel and zoom prefabs set on this script.
 */
using UnityEngine;

public class ExpandingWildFeatureSetupScript : GenericFeatureSetupScript {
    public GameObject ReelPrefab;
    public GameObject ZoomPrefab;

    public override void SetupFeatureOnMachine(GenericMachineRoot root, GenericMachine machine) {
        base.SetupFeatureOnMachine(root, machine);
        ExpandingWildFeatureView feature = machine.gameObject.AddComponent<ExpandingWildFeatureView>();

        feature.ReelPrefab = ReelPrefab;
        feature.ZoomPrefab = ZoomPrefab;
    }
}
