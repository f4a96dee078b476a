public class OpenGraphGift
{
}
