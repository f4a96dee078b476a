/// <summary>
/// A slot animation with zero duration and no data of its own.
/// </summary>
public class ShowPostWinAd : SlotAnimation
{
	public ShowPostWinAd()
	{
		Duration = 0f;
	}
}
