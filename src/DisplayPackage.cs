using System.Collections.Generic;

/// <summary>
/// Package decorated with display-specific information (priority, conditions) so it can be shown to the user.
/// </summary>
public class DisplayPackage
{
    public DisplayPackage(string name, int priority, IEnumerable<Condition> conditions)
    {
        PackageName = name;
        Priority = priority;
        // Copies the conditions, so later changes to the source collection do not affect this
        // package.
        Conditions = new List<Condition>(conditions);
    }

    /// <summary>
    /// The name of the base package that this wraps.
    /// </summary>
    public string PackageName { get; private set; }

    /// <summary>
    /// Priority of this package. 
    /// Higher priority packages in a shown set of packages are chosen over lower priority ones in the same set.
    /// </summary>
    public int Priority { get; private set; }

    /// <summary>
    /// The conditions on which this package is valid to show the user.
    /// If any condition is invalid it cannot be chosen for showing to the user.
    /// </summary>
    public List<Condition> Conditions { get; private set; }

    /// <summary>
    /// Determines if display package is valid in current context.
    /// </summary>
    /// <returns>True if the package can be displayed to the user.</returns>
    public bool IsValid()
    {
        // Evaluated on each call rather than cached; every condition must pass.
        return Condition.AreConditionsValid(Conditions);
    }
}
