/*
 * Holds a stylesheet reference and a block of stylesheet text, read from the JSON keys "cssLink"
 * and "cssDefinition".
 */
using Newtonsoft.Json;

namespace Solrelio.API.Common.DataObjects.Common
{
    public sealed class CssCodeDataObject : DataObjectBase
    {
        [JsonProperty( PropertyName = "cssLink" )]
        public string CssLink { get; set; }

        [JsonProperty( PropertyName = "cssDefinition" )]
        public string CssDefinition { get; set; }
    }
}
