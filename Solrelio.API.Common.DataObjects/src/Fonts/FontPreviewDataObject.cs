/*
 * Pairs a font id with the URL of its preview image, read from the fontID and image keys.
 */
using Newtonsoft.Json;

namespace Solrelio.API.Common.DataObjects.Fonts
{
	public sealed class FontPreviewDataObject
	{
		[JsonProperty(PropertyName = "fontID")]
		public string FontId { get; set; }

		[JsonProperty(PropertyName = "image")]
		public string ImageUrl { get; set; }

		public override string ToString()
		{
			return "FontId: " + FontId + ", ImageUrl: " + ImageUrl;
		}
	}
}
