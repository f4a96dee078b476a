/*
 * Package module that grants a fixed list of resources, reports their counts by name, and lists
 * them for stats. Each grant is routed through the rocket card manager first.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;

public class ResourceModule : IPackageModule
{
    protected List<Resource> m_resources;

    public ResourceModule(List<Resource> resources)
    {
        // Keeps the caller's list itself, not a copy.
        m_resources = resources;
    }

    public double GetGrantValue(string resourceName)
    {
        var resource = m_resources.Find(r => r.Name == resourceName);
        if (resource != null)
        {
            return resource.Count;
        }

        return 0;
    }

    public virtual void Grant()
    {
        foreach (var r in m_resources)
        {
            // A resource that the rocket card manager handles is not also added to the user.
            if (!RocketCardManager.Instance.ProcessRocketCardFromResourceGrant(r))
            {
                UserManager.Instance.User.UpdateResource(r);
            }
        }
    }

    public Dictionary<string, object> SendStats()
    {
        // Resource names must be unique ignoring case, since ToDictionary throws on duplicate
        // keys.
        return m_resources.ToDictionary(resource => resource.Name.ToLower(), resource => (object)resource.Count);
    }

    public List<Resource> CalculateResourceGrants()
    {
        return m_resources;
    }
}
