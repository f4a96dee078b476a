using System.Collections.Generic;
using UnityEngine;

// The prefabs a machine's sticky wilds show with (set up by StickyWildSetupScript).
public class StickyWildsFeatureView : MonoBehaviour
{
	public GameObject StickyWildReelOverlay;
	public GameObject StickyWildSymbol;
	public List<GameObject> MoreStickyWildSymbols;
	public GameObject StickyWildSymbolWonus;
}
