/*
 * Holds one seed variant: a cooldown in hours, a spin limit and seed lists per machine and
 * feature; GetFeatureSeeds returns a new array, or null when the machine or feature is absent.
 */
using System.Collections.Generic;

public class MachineSeedVariant
{
    public double Cooldown {get;set;}
    public int SpinLimit {get;set;}
    public Dictionary<string, Dictionary<string, List<uint>>> Machines {get;set;}

    public uint[] GetFeatureSeeds(string machineName, string featureName)
    {
        if (!Machines.ContainsKey(machineName) || !Machines[machineName].ContainsKey(featureName))
        {
            return null;
        }

        return Machines[machineName][featureName].ToArray();
    }
}
