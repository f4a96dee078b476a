/*
 * Adds a StickyWildsFeatureView to the machine and fills its prefab fields from the root's prefab
 * references, looked up by name. It sets a reel overlay, a base sticky wild symbol, a numbered run
 * of extra symbols and a Wonus variant. Any name that is absent leaves its field unset.
 */
using UnityEngine;
using Engine;
using System.Collections.Generic;

public class StickyWildSetupScript : GenericFeatureSetupScript
{
	public StickyWildSetupScript() : base()
	{
	}
	
	public override void SetupFeatureOnMachineRoot(GenericMachineRoot root)
	{
		base.SetupFeatureOnMachineRoot(root);
	}

	public override void SetupFeatureOnMachine(GenericMachineRoot root, GenericMachine machine)
	{
		base.SetupFeatureOnMachine(root, machine);
		
		var levelReels = machine.gameObject.AddComponent<StickyWildsFeatureView>();
		
		if(root.PrefabReferences.Contains("StickyWildReelOverlay"))
		{
			levelReels.StickyWildReelOverlay = root.PrefabReferences.Get("StickyWildReelOverlay");
		}

		if(root.PrefabReferences.Contains("StickyWildSymbol"))
		{
			levelReels.StickyWildSymbol = root.PrefabReferences.Get("StickyWildSymbol");
		}
		
		// Always created, so the view gets an empty list when no numbered symbols exist.
		levelReels.MoreStickyWildSymbols = new List<GameObject>();
		// see if there's more stickywilds
		for (int i = 1; i < root.PrefabReferences.Prefabs.Count; i++)
		{
			if (root.PrefabReferences.Contains("StickyWildSymbol" + i))
			{
				levelReels.MoreStickyWildSymbols.Add(root.PrefabReferences.Get("StickyWildSymbol"+i));
			}
			else {
				break;
			}
		}
		
		if(root.PrefabReferences.Contains("StickyWildSymbolWonus"))
		{
			levelReels.StickyWildSymbolWonus = root.PrefabReferences.Get("StickyWildSymbolWonus");
		}
	}
}
