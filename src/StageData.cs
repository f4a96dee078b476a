/*
 * Holds one stage's id, whether it is completed, and when.
 */
using System;

public class StageData
{
	public int ID { get; set; }
	public bool Completed { get; set; }
	public DateTime CompletedTime { get; set; }
}
