public class FlushVFXConfig
{
}
