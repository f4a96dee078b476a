public class VIPConfig
{
}
