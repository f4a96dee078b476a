/*
 * Dialog that instantiates one container per configured symbol under ContainerParent and
 * initialises each container with its symbol.
 */
using Engine;
using UnityEngine;

// Lists the machine's symbols, each in a container that upgrades it.
public class SymbolUpgradeDialog : DialogView
{
	public SymbolContainer ContainerPrefab;
	public Transform ContainerParent;
	public Vector3 ContainerSpacing = new Vector3(0f, -10f, 0f);

	public void Init(SlotConfig config, tk2dSpriteCollectionData artset)
	{
		int i = 0;
		foreach (Symbol symbol in config.Symbols)
		{
			SymbolContainer container = Util.InstantiateOnParent(ContainerPrefab.gameObject, ContainerParent).GetComponent<SymbolContainer>();
			// Containers are stacked by ContainerSpacing: with the default spacing, the third
			// container sits at (0, -20, 0).
			container.transform.localPosition = ContainerSpacing * i++;
			container.Init(symbol, artset, config, this);
		}
	}
}
