public class ChallengeToasterViewV2 : ToasterView
{
}
