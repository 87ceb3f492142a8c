/*
 * Response holding one font family object, alongside the members of the ApiResponse base.
 */
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Fonts;

namespace Solrelio.API.Services.FontService
{
  public class GetFontFamilyResponse : ApiResponse
  {
    public FontFamilyDataObject FontFamily { get; set; }
  }
}
