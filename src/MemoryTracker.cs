public static class MemoryTracker
{
}
