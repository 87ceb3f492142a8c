/*
 * Describes a type foundry: its name, brand colour, logos, counts of families and fonts, text,
 * links and authors. The colour arrives as a string under the JSON key "color". A Color value is
 * built from that string each time it is read, and is never serialized. The name also serves as
 * the suggestion text.
 */
using System.Collections.Generic;
using Belvodex.Commons.Drawing;
using Newtonsoft.Json;

namespace Solrelio.API.Common.DataObjects.Fonts
{
    public class TypeFoundryDataObject : DataObjectBase, ISuggestableDataObject
    {
        public string Name { get; set; }

        [JsonProperty(PropertyName = "color")] public string ColorString { get; set; }

        public int Style { get; set; }
        public string Logo { get; set; }

        [JsonProperty(PropertyName = "logo2x")] public string LogoRetina { get; set; }

        public int FontFamiliesCount { get; set; }
        public int FontsCount { get; set; }

        public string Subtitle { get; set; }
        public string Description { get; set; }
        public string Link { get; set; }
        public string CustomLink { get; set; }

        public IList<FontAuthorDataObject> Authors { get; set; }

        [JsonIgnore]
        public System.Windows.Media.Color Color { get { return ColorUtils.ColorFromRgbString( ColorString ); } }


        [JsonIgnore]
        public string SuggestionText
        {
            get { return Name; }
        }

        public override string ToString()
        {
            // Shows only the name and the two counts after the base text.
            return base.ToString() + ", Name: " + this.Name + ", " + string.Format( "{0}: {1}, {2}: {3}", "FontFamiliesCount", this.FontFamiliesCount, "FontsCount", this.FontsCount );
        }
    }
}
