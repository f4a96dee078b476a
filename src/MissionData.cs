/*
 * One mission's progress, named by Key: goal, progress, completion or failure, spin count, first
 * spin time and chain layout.
 */
using System;
using Engine;

public class MissionData
{
	public string Key { get; set; }
	public double Goal { get; set; }
	public double Progress { get; set; }
	public bool Completed { get; set; }
	public DateTime CompletedTime { get; set; }
	public bool Failed { get; set; }
	public int SpinsCompleted { get; set; }
	public DateTime FirstSpinTime { get; set; }
	public ChainLayout ChainLayout { get; set; }
}
