public class ShowPostWinAd : SlotAnimation
{
}
