/*
 * Immutable settings for opening the collection browser page. Only the collection id is required;
 * the hash defaults to null and the external-link flag to false.
 */
namespace Solrelio.UI.Pages.Collections
{
    public class CollectionBrowserPageConfiguration
    {
        public string CollectionId { get; }
        public string CollectionHash { get; }
        public bool IsExternalLink { get; }

        public CollectionBrowserPageConfiguration(string collectionId, string collectionHash = null, bool isExternalLink = false)
        {
            this.CollectionId = collectionId;
            this.CollectionHash = collectionHash;
            this.IsExternalLink = isExternalLink;
        }

        public override string ToString()
        {
            // IsExternalLink is left out of the text, and a null hash prints as empty parentheses,
            // for example "CollectionId: 42 (CollectionHash: )".
            return $"CollectionId: {CollectionId} (CollectionHash: {CollectionHash})";
        }
    }
}
