/*
 * Contract for a package part that works out, grants and reports its resource rewards.
 */
using System.Collections.Generic;
using Engine;

public interface IPackageModule
{
	double GetGrantValue(string resourceName);
	void Grant();
	Dictionary<string, object> SendStats();
	List<Resource> CalculateResourceGrants();
}
