/*
 * Response holding type foundries, read from the JSON field "foundries"; Items returns that same
 * list, so code working on the base list type sees them.
 */
using System.Collections.Generic;
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Fonts;
using Newtonsoft.Json;

namespace Solrelio.API.Services.FontService
{
    public class ListTypeFoundriesResponse : ApiListResponse<TypeFoundryDataObject>
    {
        public override IList<TypeFoundryDataObject> Items => TypeFoundries;

        [JsonProperty(PropertyName = "foundries")]
        public IList<TypeFoundryDataObject> TypeFoundries { get; set; }
    }
}
