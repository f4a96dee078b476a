public class FacebookConfig
{
}
