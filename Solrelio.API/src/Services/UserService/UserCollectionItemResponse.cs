/*
 * Response holding one user collection item, alongside the members of the ApiResponse base.
 */
using Newtonsoft.Json;
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Users;

namespace Solrelio.API.Services.UserService
{
  public sealed class UserCollectionItemResponse : ApiResponse
  {
    public UserCollectionItemDataObject UserCollectionItem { get; set; }
  }
}
