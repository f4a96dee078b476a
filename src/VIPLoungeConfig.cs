// A machine of the VIP lounge: it unlocks at a VIP tier.
public class VIPLoungeConfig
{
	public string MachineName { get; set; }
	public int UnlockTier { get; set; }
}
