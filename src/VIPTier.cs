public class VIPTier
{
}
