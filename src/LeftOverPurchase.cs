/*
 * A purchase's name, its price and the resources it grants, as plain settable properties.
 */
using System.Collections.Generic;
using Engine;

public class LeftOverPurchase
{
	public string Name { get; set; }
	public float Price { get; set; }
	public List<Resource> ResourceGrants { get; set; }
}
