public class ResourceConfig
{
}
