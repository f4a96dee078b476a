public class JackpotVisualConfig
{
}
