/*
 * Carries the collection id, the font family id and the stage of one font's membership change.
 * UserCollectionsCollection raises BeingAdded or BeingRemoved before the service call, then
 * Confirmed or Error.
 */
namespace Solrelio.Auth.Collections
{
    public class CollectionItemChangedEventArgs
    {
        public enum ChangeTypes
        {
            BeingAdded,
            BeingRemoved,
            Confirmed,
	    Error
        }
 
        public string CollectionId { get; }
        public string FontFamilyId { get; }
        public ChangeTypes ChangeType { get; }

        public CollectionItemChangedEventArgs(string collectionId, string fontFamilyId, ChangeTypes changeType)
        {
            CollectionId = collectionId;
            FontFamilyId = fontFamilyId;
            ChangeType = changeType;
        }
    }
}
