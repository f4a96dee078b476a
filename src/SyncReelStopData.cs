// The swap and landing zones that the first reel to stop works out, shared with the reels stopping after it.
public class SyncReelStopData
{
	public bool DataIsSet { get; set; }
	public int UpwardsSearch { get; set; }
	public int DownwardSearch { get; set; }
	public int LandingZoneOffset { get; set; }
}
