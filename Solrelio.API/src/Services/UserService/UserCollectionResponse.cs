/*
 * Response holding one user collection object, alongside the members of the ApiResponse base.
 */
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Users;

namespace Solrelio.API.Services.UserService
{
  public sealed class UserCollectionResponse : ApiResponse
  {
    public UserCollectionDataObject UserCollection { get; set; }
  }
}
