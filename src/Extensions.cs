public static class Extensions
{
}
