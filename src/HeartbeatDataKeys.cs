public static class HeartbeatDataKeys
{
}
