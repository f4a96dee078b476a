using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A set of packages to choose from intended to show to a user for a given situation.
/// Because it is a set of packages they must all be of the same type (product type and package type).
/// NOTE: You can only add a package once. In cases where you need to have a package appear twice with different priorities
/// use DisplayPackages with the same package name and different priorities.
/// DisplayPackages are the same if and only if they have the same package name.
/// </summary>
public class PackageDisplaySet
{
    /// <summary>
    /// Constructor for a package set with no default packages.
    /// </summary>
    public PackageDisplaySet()
    {
        PotentialPackages = new List<DisplayPackage>();
    }

    /// <summary>
    /// Constructor for a package set with packages already defined.
    /// </summary>
    /// <param name="potentialPackages">The packages you want the set to start with.</param>
    public PackageDisplaySet(IEnumerable<DisplayPackage> potentialPackages)
    {
        PotentialPackages = new List<DisplayPackage>(potentialPackages);
    }

    /// <summary>
    /// The packages that could potentially be chosen by this set.
    /// </summary>
    public List<DisplayPackage> PotentialPackages { get; private set; }

    /// <summary>
    /// Add a single package to the set of potential packages.
    /// </summary>
    /// <param name="package">The display package to add.</param>
    public void AddPackage(DisplayPackage package)
    {
        // Duplicates by name are allowed here; GetValidPackages keeps only the highest-priority
        // valid one.
        PotentialPackages.Add(package);
    }

    /// <summary>
    /// Gets all valid packages.
    /// </summary>
    /// <param name="expected">Number of packages expected to exist post validity check</param>
    /// <param name="lastPurchasedPackage">Name of the last purchased package</param>
    /// <returns>Validated and filtered list of packages</returns>
    public List<DisplayPackage> GetValidPackages(int expected,  string lastPurchasedPackage = "")
    {
        // Mega filter potential packages to only ones that
        // are valid and ones that are the highest priority if a
        // package appears multiple times as valid.
        var mega = new Dictionary<string, DisplayPackage>();

        foreach (var package in PotentialPackages)
        {
            if (!package.IsValid()) 
            {
                continue;
            }

            // Strict < means that on equal priority the first valid entry in list order is kept.
            if (!mega.ContainsKey(package.PackageName)
                || mega[package.PackageName].Priority < package.Priority)
            {
                mega[package.PackageName] = package;
            }
        }

        // -1 turns this check off; a shortfall is only logged and the shorter list is still
        // returned.
        if (expected != -1 && mega.Count < expected)
        {
            UnityEngine.Debug.LogError("Cannot find enough valid purchase packages for user!");
        }

        // The final order is ascending price, set by the last sort below.
        var list = mega.Values.ToList();

        // Sort by priority
        list.Sort((p1, p2) => p1.Priority - p2.Priority);

        // Sort by Price
        list.Sort((p1, p2) => PlatformConstants.PurchaseManager.GetPackageByName(p1.PackageName).Price
                            - PlatformConstants.PurchaseManager.GetPackageByName(p2.PackageName).Price);


        // An expected count of zero or less returns every valid package.
        if (expected > 0)
        {
            // Dynamic Buy Pages: show packages around the last purchased package.
            if (UserManager.Instance.GetExperiment("DeluxeDynamicBuyPage") == (int)BooleanExperiment.Enabled &&
                lastPurchasedPackage != string.Empty)
            {
                // Find gives null when the name is absent and IndexOf(null) gives -1, which falls
                // through to the plain first-N result.
                int index = list.IndexOf(list.Find((a) => a.PackageName == lastPurchasedPackage));
                if (index >= 0)
                {
                    // Last purchased package is among the last ones, so take the last packages
                    if (list.Count - index < expected)
                    {
                        // Window at the end: with 6 packages, expected 3 and the last purchase at
                        // index 4, the result is indices 3 to 5.
                        var start = Math.Max(0, list.Count - expected);
                        return list.GetRange(start, list.Count - start).ToList();
                    }
                    else
                    {
                        // If last purchase package is found then return 1 element before index as 1st element
                        if (index > 0)
                        {
                            // Starts one before the last purchase when possible: with 6 packages,
                            // expected 3 and index 2, the result is indices 1 to 3. The range
                            // stays in bounds because index is at most Count - expected here.
                            index = index - 1;
                        }

                        return list.GetRange(index, expected).ToList();
                    }
                }
            }
            return list.Take(expected).ToList();
        }
        return list;
    }
}
