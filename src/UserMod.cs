public class UserMod
{
}
