/*
 * Marker interface for request bodies; it declares no members.
 */
namespace Talvirio.Api
{
    public interface ITalvirioRequest
    {
    }
}
