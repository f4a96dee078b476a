public class SpecialOffer
{
}
