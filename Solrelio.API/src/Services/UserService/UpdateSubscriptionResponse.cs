/*
 * Response holding one user umbrella item, bound to the same "userUmbrellaItem" key that
 * SubscriptionRequest writes.
 */
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Users;
using Newtonsoft.Json;

namespace Solrelio.API.Services.UserService
{
	public sealed class UpdateSubscriptionResponse : ApiResponse
	{
    [JsonProperty(PropertyName = "userUmbrellaItem")]
    public UserUmbrellaItemDataObject UserUmbrellaItem { get; set; } 
	}
}
