/*
 * Describes a web-font provider by link, name and icons, with the high-resolution icon read from
 * the JSON key "icon2x".
 */
using Newtonsoft.Json;

namespace Solrelio.API.Common.DataObjects.Fonts
{
    public sealed class WebFontProviderDataObject : DataObjectBase
    {
        public string Link { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        [JsonProperty( PropertyName = "icon2x" )] public string IconRetina { get; set; }
    }
}
