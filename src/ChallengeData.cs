public class ChallengeData
{
}
