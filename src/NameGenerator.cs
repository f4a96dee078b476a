public static class NameGenerator
{
}
