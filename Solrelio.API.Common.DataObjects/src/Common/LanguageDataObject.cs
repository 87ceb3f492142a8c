/*
 * Names a language and its ISO code, which is read from the JSON key "iso".
 */
using Newtonsoft.Json;

namespace Solrelio.API.Common.DataObjects.Common
{
    public sealed class LanguageDataObject : DataObjectBase
    {
        public string Name { get; set; }

        [JsonProperty( PropertyName = "iso" )]
        public string ISO { get; set; }

        /// <summary>
        /// String concatenation turns a null Name or ISO into an empty piece, so this never throws
        /// on null fields.
        /// </summary>
        public override string ToString()
        { return base.ToString() + ", Name: " + Name + ", ISO: " + ISO; }
    }
}
