/*
 * Carries a collection id and whether that collection record was created, renamed or deleted.
 * Following and unfollowing a collection are also reported as Created and Deleted.
 */
namespace Solrelio.Auth.Collections
{
    public class CollectionRecordChangedEventArgs
    {
        public enum ChangeTypes
        {
            Created,
            Renamed,
            Deleted
        }

        public string CollectionId { get; }
        public ChangeTypes ChangeType { get; }

        public CollectionRecordChangedEventArgs(string collectionId, ChangeTypes changeType)
        {
            CollectionId = collectionId;
            ChangeType = changeType;
        }
    }
}
