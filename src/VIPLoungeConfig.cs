public class VIPLoungeConfig
{
}
