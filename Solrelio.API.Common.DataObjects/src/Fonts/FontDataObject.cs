/*
 * Single font record from the server: name, extension, family count, install name and several
 * image URLs, each paired with a 2x variant.
 */
using Newtonsoft.Json;

namespace Solrelio.API.Common.DataObjects.Fonts
{
	public sealed class FontDataObject : DataObjectBase
	{
		[JsonProperty(PropertyName = "name")]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "extension")]
		public string Extension { get; set; }

		[JsonProperty(PropertyName = "fontFamiliesCount")]
		public int FontFamiliesCount { get; set; }

		/// <summary>
		/// Image pairs follow one pattern: the plain key fills the property named after it, and the
		/// key with a 2x suffix fills the matching property ending in Retina.
		/// </summary>
		[JsonProperty(PropertyName = "userWebfontImage")]
		public string UserWebfontImage { get; set; }

		[JsonProperty(PropertyName = "userWebfontImage2x")]
		public string UserWebfontImageRetina { get; set; }

		[JsonProperty(PropertyName = "image")]
		public string Image { get; set; }

		[JsonProperty(PropertyName = "image2x")]
		public string ImageRetina { get; set; }

		[JsonProperty(PropertyName = "subscriptionImage")]
		public string SubscriptionImage { get; set; }

		[JsonProperty(PropertyName = "subscriptionImage2x")]
		public string SubscriptionImageRetina { get; set; }

		[JsonProperty(PropertyName = "styleImage")]
		public string StyleImage { get; set; }

		[JsonProperty(PropertyName = "styleImage2x")]
		public string StyleImageRetina { get; set; }

		/// <summary>
		/// Arrives as an integer flag; IsCustomizedPreview is true only for 1, so 0, 2 or any other
		/// value reads as false.
		/// </summary>
		[JsonProperty(PropertyName = "customizedPreview")]
		public int FlagCustomizedPreview { get; set; }

		public bool IsCustomizedPreview => FlagCustomizedPreview == 1;

		[JsonProperty(PropertyName = "fontInstallName")]
		public string FontInstallName { get; set; }


		public override string ToString()
		{
			return base.ToString() + ", Name: " + Name + ", " + string.Format("{0}: {1}", nameof(FontFamiliesCount), FontFamiliesCount);
		}
	}
}
