/*
 * Lets a collection item expose its identifier and whether it is available.
 */
namespace Solrelio.API.Common.Collections
{
    public interface IIdentifiedCollectionItem
    {
        string Id { get; }

        bool IsAvailable { get; }
    }
}
