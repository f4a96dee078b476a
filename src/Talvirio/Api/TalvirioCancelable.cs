/*
 * A callback delegate that takes only a reason string and returns nothing.
 */
namespace Talvirio.Api
{
    public delegate void TalvirioCancelable(string reason);
}
