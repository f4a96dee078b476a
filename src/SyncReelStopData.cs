public class SyncReelStopData
{
}
