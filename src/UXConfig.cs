/// <summary>
/// Plain settable flags, one float and one string; unset ones stay false, zero or null.
/// </summary>
public class UXConfig
{
	public bool VariableWinSpeed { get; set; }
	public bool DeluxeProgressives { get; set; }
	public bool FadeoutTransitionToLobby { get; set; }
	public bool UnskippableBigWins { get; set; }
	public bool VIPUpsell { get; set; }
	public float BigWinMaxDuration { get; set; }
	public string LevelUpMusic { get; set; }
}
