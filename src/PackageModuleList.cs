/*
 * Composite package module that passes each IPackageModule operation to its child modules in list
 * order and merges the results. Grant values are summed, grants run one after another, stats are
 * combined by key, and resource grants are totaled by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;

/// <summary>
/// Module that is really a collection of other modules. Used because purchase packages can have multiple modules on them.
/// </summary>
public class PackageModuleList : IPackageModule
{
    protected List<IPackageModule> m_modules;

    public PackageModuleList(List<IPackageModule> modules)
    {
        // The list passed in is kept by reference, so later changes to it affect this module.
        m_modules = modules;
    }

    #region IPackageModule

    public double GetGrantValue(string resourceName)
    {
        // For example, modules granting 100 and 50 Credits give 150, and a module that returns 0
        // adds nothing.
        return m_modules.Sum(module => module.GetGrantValue(resourceName));
    }

    public void Grant()
    {
        foreach (var module in m_modules)
        {
            module.Grant();
        }
    }

    public Dictionary<string, object> SendStats()
    {
        var dictionary = new Dictionary<string, object>();
        foreach (var module in m_modules)
        {
            var stats = module.SendStats();
            foreach (var stat in stats)
            {
                if (dictionary.ContainsKey(stat.Key))
                {
                    // Only numeric duplicates are merged, and the sum is stored as a double: 100f
                    // from one module and 25 from another become 125.0. A duplicate non-numeric
                    // key keeps the first value and logs an error.
                    if (stat.Value is float || stat.Value is int || stat.Value is double)
                    {
                        dictionary[stat.Key] = Convert.ToDouble(dictionary[stat.Key]) + Convert.ToDouble(stat.Value);
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("Attempted to replace existing stat (key: " + stat.Key + ", value: "
                                                    + dictionary[stat.Key] + ") with new value: " + stat.Value);
                    }
                }
                else
                {
                    dictionary.Add(stat.Key, stat.Value);
                }
            }
        }
        return dictionary;
    }

    public List<Resource> CalculateResourceGrants()
    {
        var resources = new Dictionary<string, Resource>();
        foreach (var module in m_modules)
        {
            var resourceCounts = module.CalculateResourceGrants();
            foreach (var resourceGrant in resourceCounts)
            {
                // A new Resource is built so that adding counts never changes the child module's
                // objects.
                var resource = new Resource
                {
                    Name = resourceGrant.Name,
                    Count = resourceGrant.Count,
                };
                if (resources.ContainsKey(resource.Name))
                {
                    // For example, Credits 100 and Credits 50 from two modules become one Credits
                    // entry of 150.
                    resources[resource.Name].Count += resource.Count;
                }
                else
                {
                    resources.Add(resource.Name, resource);
                }
            }
        }

        return resources.Values.ToList();
    }
    #endregion
}
