/// <summary>
/// Shows the final place as an ordinal, with place being zero-based, and the reward amount, and
/// closes when OK is pressed.
/// </summary>
public class TournamentResultsDialog : DialogView
{
	public tk2dTextMesh PlaceText;
	public tk2dTextMesh RewardText;
	public tk2dUIItem OKButton;

	public void Init(int place, double reward)
	{
		PlaceText.text = Extensions.Ordinal(place + 1);
		PlaceText.Commit();
		RewardText.text = string.Format("{0:N0}", reward);
		RewardText.Commit();
		OKButton.OnClick += Close;
	}
}
