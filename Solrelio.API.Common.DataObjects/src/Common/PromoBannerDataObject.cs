/*
 * Describes a promotional banner: its sort position, link, normal and high-resolution images, and
 * typed references to a font family and a foundry.
 */
using Solrelio.API.Common.DataObjects.Fonts;
using Newtonsoft.Json;

namespace Solrelio.API.Common.DataObjects.Common
{
    public class PromoBannerDataObject : DataObjectBase
    {
        public int SortOrder { get; set; }
        public string Link { get; set; }
        public string Image { get; set; }

        /// <summary>
        /// Read from the JSON key "image2x" instead of the property name.
        /// </summary>
        [JsonProperty( PropertyName = "image2x" )] public string ImageRetina { get; set; }

        /// <summary>
        /// These hold references, not full objects; each reference's RefType reports which kind of
        /// object it points to.
        /// </summary>
        public RefDataObject< FontFamilyDataObject > FontFamily { get; set; }
        public RefDataObject< TypeFoundryDataObject > Foundry { get; set; }
    }
}
