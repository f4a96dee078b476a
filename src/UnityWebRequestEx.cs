public static class UnityWebRequestEx
{
}
