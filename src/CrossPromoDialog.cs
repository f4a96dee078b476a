public class CrossPromoDialog : DialogView
{
}
