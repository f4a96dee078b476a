public class FBLoginPrompt : DialogView
{
}
