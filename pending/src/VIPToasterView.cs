public class VIPToasterView : ToasterView
{
}
