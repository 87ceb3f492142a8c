/*
 * Builds a request listing meta-info items, each naming an intent, a font family and an optional
 * font. The static factory expands one font family into such items.
 */
using System.Collections.Generic;
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Fonts;

namespace Solrelio.API.Services.FontService
{
    public class ListMetaInfoRequest : ApiRequest
    {
        public IList<MetaInfoItemRequestObject> Items { get; set; } = new List<MetaInfoItemRequestObject>();

        /// <summary>
        /// False until an item is added, because Items starts as an empty list.
        /// </summary>
        public bool HasRequestItems => Items.Count > 0;

        public void AddRequestItem(MetaInfoIntent intent, string fontFamilyId, string fontId = null, string[] emails = null)
        {
            Items.Add(new MetaInfoItemRequestObject
            {
                Intent = intent,
                FontFamilyId = fontFamilyId,
                FontId = fontId,
                IntentEmails = emails
            });
        }

        public static ListMetaInfoRequest CreateWithFontFamilyDataObject(FontFamilyDataObject dataObject, MetaInfoIntent[] intents = null, bool includeFonts = true)
        {
            // A null intents array falls back to the rental and trial overviews; an empty array
            // yields a request with no items.
            intents = intents ?? new[] { MetaInfoIntent.OverviewRental, MetaInfoIntent.OverviewTrial };

            var request = new ListMetaInfoRequest();
            // Items are ordered by intent: for each intent, first the family-level item, then one
            // item per font. Example: two intents and a family with three fonts give 2 × (1 + 3) =
            // 8 items.
            foreach (var intent in intents)
            {
                request.AddRequestItem(intent, dataObject.Id);

                // With includeFonts false, each intent adds only the family-level item, whose font
                // id is null.
                if (includeFonts)
                {
                    foreach (var font in dataObject.Fonts)
                    {
                        request.AddRequestItem(intent, dataObject.Id, font.Id);
                    }
                }
            }

            return request;
        }
    }
}
