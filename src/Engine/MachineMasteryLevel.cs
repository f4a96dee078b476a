/*
 * A mastery level's number, name and thresholds, linked to the settings of the level that follows
 * it.
 */
using System.Collections.Generic;

namespace Engine
{
    public class MachineMasteryLevel
    {
        public int Level { get; set; }
        public string Name { get; set; }
        public List<double> Thresholds { get; set; }
        public MachineMasteryLevelSettings NextLevel { get; set; }
    }
}
