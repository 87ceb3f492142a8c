/*
 * List response whose SynchronizationItems list also serves as the generic Items of
 * ApiListResponse.
 */
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Users;
using System.Collections.Generic;

namespace Solrelio.API.Services.UserService
{
  public sealed class ListSynchronizationItemsResponse : ApiListResponse<SynchronizationItemDataObject>
  {
    /// <summary>
    /// Returns the same IList instance, so Items is null until SynchronizationItems is assigned.
    /// </summary>
    public override IList<SynchronizationItemDataObject> Items
    {
      get { return SynchronizationItems; }
    }

    public IList<SynchronizationItemDataObject> SynchronizationItems { get; set; }
  }
}
