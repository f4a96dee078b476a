public class ChallengeToasterView : ToasterView
{
}
