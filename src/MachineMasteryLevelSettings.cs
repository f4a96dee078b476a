/*
 * One mastery level's name and its list of threshold values.
 */
using System.Collections.Generic;

public class MachineMasteryLevelSettings
{
	public string LevelName { get; set; }
	public List<double> Thresholds { get; set; } = new List<double>();
}
