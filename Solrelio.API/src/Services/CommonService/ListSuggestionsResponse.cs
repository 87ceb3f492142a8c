/*
 * Holds search suggestions, grouped into font families, authors, foundries and tags, inside a
 * nested Suggestions object, and exposes each group at the top level.
 */
using System.Collections.Generic;
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Common;
using Solrelio.API.Common.DataObjects.Fonts;

namespace Solrelio.API.Services.CommonService
{
    public class ListSuggestionsResponse : ApiResponse
    {
        /// <summary>
        /// Groups the four suggestion lists; the outer class reads each list through a get-only
        /// property.
        /// </summary>
        public class SuggestionsDataObject
        {
            public IList<FontFamilyDataObject> FontFamilies { get; set; }
            public IList<FontAuthorDataObject> Authors { get; set; }
            public IList<TypeFoundryDataObject> Foundries { get; set; }
            public IList<TagDataObject> Tags { get; set; }
        }

        public SuggestionsDataObject Suggestions { get; set; }

        /// <summary>
        /// Each of these returns null when Suggestions is null instead of throwing.
        /// </summary>
        public IList<FontFamilyDataObject> FontFamilies => Suggestions?.FontFamilies;
        public IList<FontAuthorDataObject> Authors => Suggestions?.Authors;
        public IList<TypeFoundryDataObject> Foundries => Suggestions?.Foundries;
        public IList<TagDataObject> Tags => Suggestions?.Tags;
    }
}
