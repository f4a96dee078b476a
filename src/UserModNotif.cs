public class UserModNotif : DialogView
{
}
