public static class CrossPromotionManager
{
}
