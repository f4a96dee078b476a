/*
 * Package module that grants a quantity of the currently selected scratcher as a resource keyed
 * "Scratcher_" plus the scratcher's key. The key is fixed when the module is built, so changing
 * the selection afterwards does not change what Grant, GetGrantValue, SendStats or
 * CalculateResourceGrants use.
 */
using System.Collections.Generic;
using Engine;

public class ScratcherModule : IPackageModule
{
    protected ScratcherDataObject m_data;
    protected string m_scratcherResourceKey;

    public ScratcherModule(ScratcherDataObject data)
    {
        m_data = data;
        m_scratcherResourceKey = "Scratcher_" + ScratcherManager.Instance.SelectedScratcher.Key;
    }

    public double GetGrantValue(string resourceName)
    {
        return resourceName == m_scratcherResourceKey ? m_data.Quantity : 0;
    }

    public void Grant()
    {
        (UserManager.Instance.User).UpdateResource(new Resource { Name = m_scratcherResourceKey, Count = m_data.Quantity });
    }

    public Dictionary<string, object> SendStats()
    {
        return new Dictionary<string, object> {{"scratcherKey", m_scratcherResourceKey}, {"scratcherCount", m_data.Quantity}};
    }

    public List<Resource> CalculateResourceGrants()
    {
        return new List<Resource>{new Resource { Name = m_scratcherResourceKey, Count = m_data.Quantity }};
    }
}
