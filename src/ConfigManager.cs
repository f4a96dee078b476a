public class ConfigManager
{
}
