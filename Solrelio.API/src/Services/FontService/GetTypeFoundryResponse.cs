/*
 * Response holding one type foundry object, alongside the members of the ApiResponse base.
 */
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Fonts;

namespace Solrelio.API.Services.FontService
{
  public class GetTypeFoundryResponse : ApiResponse
  {
    public TypeFoundryDataObject Foundry { get; set; }
  }
}
