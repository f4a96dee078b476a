public class NotificationConfig
{
}
