/*
 * A challenge dialog whose Init always passes true for the intro.
 */
using Wellezo.Economy;

public class TimedChallengeDialogV2 : TimedChallengeDialog
{
	public void Init(Challenge challenge, string source)
	{
		Init(challenge, source, true);
	}
}
