public class SpecialOfferManager
{
}
