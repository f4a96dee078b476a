public class ParseConfig
{
}
