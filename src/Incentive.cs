/*
 * Base for a timed reward that holds its resources, a collected flag, and its creation, target and
 * expiry times. Refresh and Clear do nothing unless a subclass overrides them, and every subclass
 * must supply a deep copy.
 */
using System;
using System.Collections.Generic;
using Engine;

public abstract class Incentive
{
	public bool Collected;
	public List<Resource> Reward;
	public DateTime CreationTime;
	public DateTime TargetTime;
	public DateTime ExpireTime;

	public virtual void Refresh()
	{
	}

	public virtual void Clear()
	{
	}

	public abstract Incentive DeepCopy();
}
