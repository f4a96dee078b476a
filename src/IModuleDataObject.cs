/// <summary>
/// An empty marker interface that module data objects implement.
/// </summary>
public interface IModuleDataObject
{
}
