/*
 * Lets a response expose the server timestamp as a long.
 */
namespace Solrelio.API.Common.DataObjects
{
    public interface ITimestampedResponse
    {
        long ServerTimestamp { get; }
    }
}
