using System;
using System.Threading.Tasks;

namespace Solrelio.Auth.Collections
{
    public interface IUserCollectionsCollectionDelegate
    {
        /// <summary>
        /// Asks the interface for a name for a new collection within the given user collections.
        /// </summary>
        Task<String> ShowCreateUserCollectionDialogAsync(UserCollectionsCollection userCollections);
    }

}
