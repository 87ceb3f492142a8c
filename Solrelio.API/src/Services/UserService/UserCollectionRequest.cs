/*
 * Request that nests a collection title and an optional user ID under "userCollection". They are
 * serialized as "title" and "userID".
 */
using Solrelio.API.Common.DataObjects;
using Newtonsoft.Json;

namespace Solrelio.API.Services.UserService
{
	public sealed class UserCollectionRequest : ApiRequest
	{
    [JsonProperty(PropertyName = "userCollection")]
    public InnerUserCollection UserCollection { get; }

    /// <summary>
    /// userId defaults to null, and neither argument is checked before it is stored.
    /// </summary>
    public UserCollectionRequest(string collectionName, string userId = null)
    {
      UserCollection = new InnerUserCollection(collectionName, userId);
    }

    /// <summary>
    /// Class used to support inner json container
    /// </summary>
    public sealed class InnerUserCollection
    {
      [JsonProperty(PropertyName = "title")]
      public string CollectionName { get; }

      [JsonProperty(PropertyName = "userID")]
      public string UserId { get; }

      /// <summary>
      /// Internal, so outside the assembly this object is created only through
      /// UserCollectionRequest.
      /// </summary>
      internal InnerUserCollection(string collectionName, string userId)
      {
        CollectionName = collectionName;
        UserId = userId;
      }
    }
	}
}
