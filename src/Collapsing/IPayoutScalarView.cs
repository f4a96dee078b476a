/*
 * A payout scalar's view: a config, animation to a state, events and a fly-to position.
 */
using System;
using UnityEngine;

namespace Collapsing
{
	public interface IPayoutScalarView
	{
		Action<string, bool> NotifyEvent { get; set; }

		void SetConfig(object config);

		void AnimateToState(int state);

		Vector3 GetFlyPosition();
	}
}
