/*
 * An empty class in the engine namespace, with no members.
 */
namespace Engine
{
    public class BasicBonusFeature
    {
    }
}
