/*
 * Request pairing a collection ID with a font family ID. Both are nested under
 * "userCollectionItem" and serialized as "userCollectionID" and "fontFamilyID".
 */
using Solrelio.API.Common.DataObjects;
using Newtonsoft.Json;

namespace Solrelio.API.Services.UserService
{
  public sealed class UserCollectionItemRequest : ApiRequest
  {
    /// <summary>
    /// Get-only and assigned once in the constructor, so the payload is fixed once the request
    /// exists.
    /// </summary>
    [JsonProperty(PropertyName = "userCollectionItem")]
    public InnerUserCollectionItem UserCollectionItem { get; }

    public UserCollectionItemRequest(string collectionId, string fontFamilyId)
    {
      UserCollectionItem = new InnerUserCollectionItem(collectionId, fontFamilyId);
    }

    /// <summary>
    /// Class used to support inner json container
    /// </summary>
    public sealed class InnerUserCollectionItem
    {
      [JsonProperty(PropertyName = "userCollectionID")]
      public string CollectionId { get; }

      [JsonProperty(PropertyName = "fontFamilyID")]
      public string FontFamilyId { get; }

      /// <summary>
      /// The internal constructor means code outside the assembly gets instances only through
      /// UserCollectionItemRequest. Neither ID is checked for null.
      /// </summary>
      internal InnerUserCollectionItem(string collectionId, string fontFamilyId)
      {
        CollectionId = collectionId;
        FontFamilyId = fontFamilyId;
      }
    }
  }
}
