/*
 * Lets code refer to a filter node by its ApiId and Slug strings.
 */
namespace Solrelio.Data.Common.Collections
{
    public interface IFilterNodeRef
    {
        string ApiId { get; }

        string Slug { get; }
    }
}
