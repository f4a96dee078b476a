/*
 * Package module that grants a whole number of VIP points, stored as a float. It reports them
 * under "VIPPoints" for grant values and resource lists, and under "vippoints" for stats.
 */
using System.Collections.Generic;
using Engine;

public class VIPModule : IPackageModule
{
    protected float m_points;

    public VIPModule(int points)
    {
        m_points = points;
    }

    public double GetGrantValue(string resourceName)
    {
        return resourceName == "VIPPoints" ? m_points : 0f;
    }

    public void Grant()
    {
        UserManager.Instance.AddVIPPoints(m_points, "purchase");
    }

    public Dictionary<string, object> SendStats()
    {
        return new Dictionary<string, object> { { "vippoints", m_points } };
    }

    public List<Resource> CalculateResourceGrants()
    {
        return new List<Resource> { new Resource { Name = "VIPPoints", Count = m_points } };
    }
}
