/*
 * Six card sizes, numbered 0 to 5 in the order declared.
 */
namespace Engine
{
    public enum CardSize
    {
        Single,
        Tall,
        Big,
        Medium,
        Featured,
        DeluxeSmall
    }
}
