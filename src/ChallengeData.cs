using System;
using Engine;

/// <summary>
/// A plain record of one challenge's state: progress toward a goal tier, completion time, cooldown,
/// redemption, failure and reward.
/// </summary>
public class ChallengeData
{
	public string Key { get; set; }
	public string ChallengeName { get; set; }
	public string Badge { get; set; }
	public double Progress { get; set; }
	public int GoalTier { get; set; }
	public bool Completed { get; set; }
	public DateTime CompletedTime { get; set; }
	public double CooldownTime { get; set; }
	public DateTime NextCoolTimeDate { get; set; }
	public bool Redeemed { get; set; }
	public bool Failed { get; set; }
	public Resource Reward { get; set; }
}
