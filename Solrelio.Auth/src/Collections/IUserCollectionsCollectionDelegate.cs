using System;
using System.Threading.Tasks;

namespace Solrelio.Auth.Collections
{
    public interface IUserCollectionsCollectionDelegate
    {
        /// <summary>
        /// Asks the interface for a new collection within the given user collections and returns
        /// the created collection's id, or null when cancelled.
        /// </summary>
        Task<String> ShowCreateUserCollectionDialogAsync(UserCollectionsCollection userCollections);
    }

}
