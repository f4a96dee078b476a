public class FacebookGiftConfig
{
}
