public class MissionAppConfig
{
}
