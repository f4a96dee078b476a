using System.Collections;
using Engine;
using UnityEngine;

public class ShowStickyWildOperation : MachineViewOperation
{
	public const string HolderName = "StickyWilds";

	public ShowStickyWildOperation(SimpleMachineView view)
		: base(view)
	{
	}

	// A wild that the machine keeps stuck on the reels is shown where it sticks, over the spinning symbols, each spin it lasts
	// (not the spin that lands it: its buff, granted by that spin, has all its turns yet).
	protected override IEnumerator Process()
	{
		StickyWildsFeatureView feature = View.GetComponent<StickyWildsFeatureView>();
		if (feature == null || feature.StickyWildSymbol == null)
		{
			yield break;
		}
		ClearStickyWildOperation.ClearReels(View);
		foreach (Buff buff in UserManager.Instance.User.BuffManager.GetValidActiveBuffs(Config.Name, Config.BetResource))
		{
			StickySymbolBuff sticky = buff as StickySymbolBuff;
			if (sticky == null || sticky.StuckSymbol == null || !sticky.StuckSymbol.IsWild() || sticky.X >= View.Reels.Count || sticky.TurnsRemaining == sticky.TotalTurns)
			{
				continue;
			}
			SimpleReelView reel = View.Reels[sticky.X];
			Transform holder = reel.transform.Find(HolderName);
			if (holder == null)
			{
				holder = new GameObject(HolderName).transform;
				holder.parent = reel.transform;
				holder.localPosition = Vector3.zero;
				if (feature.StickyWildReelOverlay != null)
				{
					Util.InstantiateOnParent(feature.StickyWildReelOverlay, holder);
				}
			}
			GameObject wild = Util.InstantiateOnParent(feature.StickyWildSymbol, holder);
			wild.transform.localPosition = new Vector3(0f, reel.GetVisibleStopPosition(sticky.Y), -1f);
		}
	}
}
