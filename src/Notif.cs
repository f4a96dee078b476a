public class Notif
{
}
