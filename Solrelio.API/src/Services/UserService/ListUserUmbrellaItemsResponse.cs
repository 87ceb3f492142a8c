/*
 * List response whose UserUmbrellaItems list also serves as the generic Items;
 * PerformSubscriptionResponse derives from it.
 */
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Users;
using System.Collections.Generic;

namespace Solrelio.API.Services.UserService
{
	public class ListUserUmbrellaItemsResponse : ApiListResponse<UserUmbrellaItemDataObject>
	{
    /// <summary>
    /// Returns the same IList instance, so Items is null until UserUmbrellaItems is assigned.
    /// </summary>
    public override IList<UserUmbrellaItemDataObject> Items
    {
      get { return UserUmbrellaItems; }
    }

    public IList<UserUmbrellaItemDataObject> UserUmbrellaItems { get; set; }
	}
}
