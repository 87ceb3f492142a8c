/*
 * Response with exactly the umbrella item list shape of ListUserUmbrellaItemsResponse, adding no
 * members.
 */
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Users;
using Newtonsoft.Json;

namespace Solrelio.API.Services.UserService
{
	public sealed class PerformSubscriptionResponse : ListUserUmbrellaItemsResponse {}
}
