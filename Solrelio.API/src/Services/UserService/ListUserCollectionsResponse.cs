/*
 * List response whose UserCollections list also serves as the generic Items of ApiListResponse.
 */
using System.Collections.Generic;
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Users;

namespace Solrelio.API.Services.UserService
{
  public class ListUserCollectionsResponse : ApiListResponse<UserCollectionDataObject>
  {
    /// <summary>
    /// Items returns the same list object, so Items is null while UserCollections is unset.
    /// </summary>
    public override IList<UserCollectionDataObject> Items { get { return UserCollections; } }
    public List<UserCollectionDataObject> UserCollections { get; set; }
  }
}
