public static class EventId
{
}
