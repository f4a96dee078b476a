public static class MissionUtil
{
}
