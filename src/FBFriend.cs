public class FBFriend
{
}
