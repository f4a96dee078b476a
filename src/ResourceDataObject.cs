/*
 * Holds the resources a package grants, for conversion into a ResourceModule.
 */
using System.Collections.Generic;
using Engine;

public class ResourceDataObject : IModuleDataObject
{
    public const string Type = "Resource";

    public List<Resource> Resources { get; set; }
}
