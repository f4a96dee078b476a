/*
 * Four HTTP methods as enum values: Get, Post, Put, Delete.
 */
namespace Talvirio.Api
{
    public enum TalvirioVerb
    {
        Get,
        Post,
        Put,
        Delete
    }
}
