/*
 * List response whose FontFamilies list also serves as the generic Items of ApiListResponse, so
 * shared list code can read it.
 */
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Fonts;
using System.Collections.Generic;

namespace Solrelio.API.Services.FontService
{
  public class ListFontFamiliesResponse : ApiListResponse<FontFamilyDataObject>
  {
    /// <summary>
    /// Returns the same list instance, so Items is null until FontFamilies is set.
    /// </summary>
    public override IList<FontFamilyDataObject> Items { get { return FontFamilies; } }
    public List<FontFamilyDataObject> FontFamilies { get; set; }
  }
}
