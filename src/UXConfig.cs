public class UXConfig
{
}
