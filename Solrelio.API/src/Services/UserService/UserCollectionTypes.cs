/*
 * Defines the collection type codes "0", "1" and "2". BuildTypeString joins the selected codes
 * into a comma-separated filter string.
 */
using System.Collections.Generic;

namespace Solrelio.API.Services.UserService
{
  public static class UserCollectionTypes
  {
    /// <summary>
    /// Const concatenation gives "0,1,2", the same string BuildTypeString returns with its
    /// defaults.
    /// </summary>
    public const string ALL_COLLECTIONS = USER_COLLECTIONS + "," + SHARED_COLLECTIONS + "," + CURATED_COLLECTIONS;

    public const string USER_COLLECTIONS = "0";

    public const string SHARED_COLLECTIONS = "1";

    public const string CURATED_COLLECTIONS = "2";

    /// <summary>
    /// Example: user and curated only gives "0,2", while all three false gives an empty string.
    /// </summary>
    public static string BuildTypeString(bool includeUserCollections = true, bool includeSharedCollections = true,
      bool includeCuratedCollections = true)
    {
      // Handles extra comma case
      var collections = new LinkedList<string>();
      if (includeUserCollections) collections.AddLast(USER_COLLECTIONS);
      if (includeSharedCollections) collections.AddLast(SHARED_COLLECTIONS);
      if (includeCuratedCollections) collections.AddLast(CURATED_COLLECTIONS);

      return string.Join(",", collections);
    }
  }
}
