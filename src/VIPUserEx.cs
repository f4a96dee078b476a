public static class VIPUserEx
{
}
