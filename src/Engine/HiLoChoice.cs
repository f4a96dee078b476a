/*
 * The guess in the hi-lo bonus: the next card is higher or lower.
 */
namespace Engine
{
    public enum HiLoChoice
    {
        Hi,
        Lo
    }
}
