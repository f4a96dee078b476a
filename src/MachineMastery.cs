/*
 * A named machine mastery with the settings of each of its levels.
 */
using System.Collections.Generic;

public class MachineMastery
{
	public string Name { get; set; }
	public List<MachineMasteryLevelSettings> MasterySettings { get; set; } = new List<MachineMasteryLevelSettings>();
}
