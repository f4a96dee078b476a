/*
 * The kinds of hype effect whose chances HypeHint holds.
 */
namespace Engine
{
    public enum HypeType
    {
        RESPIN_PICK,
        RESPIN_ALL,
        SUPER_SPIN,
        SLOW_TEASE,
        ANTICIPATION
    }
}
