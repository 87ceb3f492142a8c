/*
 * List response whose FontPreviews list also serves as the generic Items of ApiListResponse.
 */
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Fonts;
using System.Collections.Generic;

namespace Solrelio.API.Services.FontService
{
  public sealed class ListFontPreviewsResponse : ApiListResponse<FontPreviewDataObject>
  {
    /// <summary>
    /// Returns the same list instance, not a copy, so Items is null while FontPreviews is unset.
    /// </summary>
    public override IList<FontPreviewDataObject> Items
    {
      get { return FontPreviews; }
    }

    public List<FontPreviewDataObject> FontPreviews { get; set; }
  }
}
