/*
 * Removes the sticky wild holder from each reel, found by the name ShowStickyWildOperation uses.
 */
using System.Collections;
using UnityEngine;

public class ClearStickyWildOperation : MachineViewOperation
{
	public ClearStickyWildOperation(SimpleMachineView view)
		: base(view)
	{
	}

	public static void ClearReels(SimpleMachineView view)
	{
		foreach (SimpleReelView reel in view.Reels)
		{
			Transform holder = reel.transform.Find(ShowStickyWildOperation.HolderName);
			if (holder != null)
			{
				// Detaching first takes the holder off the reel at once, since Destroy only acts
				// at the frame's end.
				holder.parent = null;
				Object.Destroy(holder.gameObject);
			}
		}
	}

	protected override IEnumerator Process()
	{
		ClearReels(View);
		yield break;
	}
}
