/*
 * Response holding the user object, alongside the members of the ApiResponse base.
 */
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Users;

namespace Solrelio.API.Services.UserService
{
  public class CurrentUserResponse : ApiResponse
  {
    public UserDataObject User { get; set; }
  }
}
