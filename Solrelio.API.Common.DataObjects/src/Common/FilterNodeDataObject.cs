/*
 * Models one node in a filter tree. Each node carries its identifiers, its display data and a
 * child list of the same type, so a whole tree nests through FilterNodes. The "common" flag
 * arrives as an integer and is read back as a boolean.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Solrelio.API.Common.DataObjects.Common
{
    public class FilterNodeDataObject : DataObjectBase
    {
        public string Slug { get; set; }

        [JsonProperty( PropertyName = "apiID" )]
        public string ApiId { get; set; }

        public string Name { get; set; }

        public string TagName { get; set; }

        public int Type { get; set; }

        public int SortOrder { get; set; }

        public IList<FilterNodeDataObject> FilterNodes { get; set; }

        /// <summary>
        /// Kept as an int because the JSON sends a number here, not true or false.
        /// </summary>
        [JsonProperty( PropertyName = "common" )]
        public int FlagCommon { get; set; }

        public bool IsCommon
        {
            // Only the exact value 1 counts as common, so 0, 2 or -1 all read as false.
            get { return FlagCommon == 1; }
        }

        /// <summary>
        /// Both arguments default to null, so the constructor can also be called with no arguments.
        /// </summary>
        public FilterNodeDataObject( string apiId = null, string slug = null )
        {
            ApiId = apiId;
            Slug = slug;
        }

        public override string ToString()
        {
            // A leaf with no child list counts 0 children.
            return string.Format( "{0}, {1}: {2}, {3}: {4}, {5}: {6}, #Child: {7}", base.ToString(), "ApiId", ApiId,
                "Slug", Slug, "Name", Name, FilterNodes?.Count ?? 0 );
        }
    }
}
