public class FlushSpawnDatum
{
}
