/*
 * Request carrying an ID and an integer sort order, both set in the constructor and still writable
 * afterwards.
 */
using Solrelio.API.Common.DataObjects;

namespace Solrelio.API.Services.UserService
{
  public class UserCollectionReorderRequest : ApiRequest
  {
    public string Id { get; set; }
    public int SortOrder { get; set; }

    public UserCollectionReorderRequest(string id, int sortOrder)
    {
      Id = id;
      SortOrder = sortOrder;
    }
  }
}
