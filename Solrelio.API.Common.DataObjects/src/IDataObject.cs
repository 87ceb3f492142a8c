/*
 * Sets the shared contract for data objects: an identifier, a record state that can be set, and
 * hidden and deleted flags.
 */
namespace Solrelio.API.Common.DataObjects
{
    public interface IDataObject
    {
        string Id { get; }

        int RecordState { get; set; }

        bool IsHidden { get; }

        bool IsDeleted { get; }
    }
}
