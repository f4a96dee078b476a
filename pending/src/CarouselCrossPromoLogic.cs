public class CarouselCrossPromoLogic : CarouselLogic
{
}
