/*
 * Plays the locked-reel trigger effect when the user has an active locked reel buff and the
 * machine has the locked reels config, feature and view component. If all of these are present and
 * a buff exists, it waits for the trigger effect to finish and then completes.
 */
using System.Collections;
using Engine;
using UnityEngine;

public class ShowLockedReelVFXOperation : MachineViewOperation
{
	public ShowLockedReelVFXOperation(SimpleMachineView view)
		: base(view)
	{
		base.Skippable = false;
	}

	protected override IEnumerator Process()
	{
		if (base.View.Machine.Config.LockedReelsConfigs == null)
		{
			yield break;
		}
		LockedReelsFeature lockedFeature = base.View.Machine.GetFeature<LockedReelsFeature>();
		if (lockedFeature == null)
		{
			yield break;
		}
		LockedReelsFeatureView lockedReelsFeature = base.View.GetComponent<LockedReelsFeatureView>();
		if (lockedReelsFeature == null)
		{
			yield break;
		}
		if (HasLockedReels())
		{
			lockedReelsFeature.HandleLockedReelsTrigger();
			// The wait happens only if an effect is set and actually started; otherwise the
			// operation completes at once.
			if (lockedReelsFeature.VFXOnTrigger != null && lockedReelsFeature.TriggerVFXStarted)
			{
				while (!lockedReelsFeature.VFXTriggerComplete)
				{
					yield return null;
				}
			}
			Complete();
		}
	}

	private bool HasLockedReels()
	{
		// Returns true on the first LockedReelBuff among the user's active buffs.
		foreach (Buff buff in UserManager.Instance.User.BuffManager.ActiveBuffs)
		{
			if (buff is LockedReelBuff)
			{
				return true;
			}
		}
		return false;
	}
}
