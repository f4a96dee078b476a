/*
 * Marker interface for response bodies; it declares no members.
 */
namespace Talvirio.Api
{
    public interface ITalvirioResponse
    {
    }
}
