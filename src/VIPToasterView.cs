/// <summary>
/// A ToasterView subclass that adds no members or overrides.
/// </summary>
public class VIPToasterView : ToasterView
{
}
