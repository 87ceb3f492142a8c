/*
 * Font family record with publishing details, images, links, foundry, languages, tags, authors,
 * member fonts, related families, web font providers and typographic feature lists. Integer flags
 * from the server (private, userWebfontsAvailable, rtl) are exposed as booleans that are true only
 * for the value 1. Properties without a JsonProperty attribute rely on the serializer's default
 * name matching.
 */
using System;
using System.Collections.Generic;
using Solrelio.API.Common.DataObjects.Common;
using Newtonsoft.Json;

namespace Solrelio.API.Common.DataObjects.Fonts
{
	public sealed class FontFamilyDataObject : DataObjectBase, ISuggestableDataObject
	{
		public string Name { get; set; }

		public DateTime? PublishDate { get; set; }

		[JsonProperty(PropertyName = "private")]
		public int FlagPrivate { get; set; }

		public bool IsPrivate => FlagPrivate == 1;

		public int StyleCount { get; set; }

		public int WeightCount { get; set; }

		public string Image { get; set; }

		[JsonProperty(PropertyName = "image2x")]
		public string ImageRetina { get; set; }

		public string SubscriptionImage { get; set; }

		[JsonProperty(PropertyName = "subscriptionImage2x")]
		public string SubscriptionImageRetina { get; set; }

		public string Link { get; set; }

		public string CustomLink { get; set; }

		[JsonProperty(PropertyName = "userWebfontsAvailable")]
		public int FlagUserWebfontsAvailable { get; set; }

		public bool IsUserWebfontsAvailable => FlagUserWebfontsAvailable == 1;

		public string WebfontHtmlPackage { get; set; }

		public TypeFoundryDataObject Foundry { get; set; }

		[JsonProperty(PropertyName = "released")]
		public string ReleaseInfo { get; set; }

		[JsonProperty(PropertyName = "copyright")]
		public string CopyrightInfo { get; set; }

		public List<LanguageDataObject> Languages { get; set; }

		public string Description { get; set; }

		public List<TagDataObject> Tags { get; set; }

		public string Keywords { get; set; }

		/// <summary>
		/// Splits on commas without trimming, so "serif, bold" gives "serif" and " bold"; a null
		/// Keywords yields an empty array rather than null, while an empty string yields one empty
		/// entry.
		/// </summary>
		public string[] KeywordsArray => Keywords?.Split(',') ?? new string[] { };

		public List<FontAuthorDataObject> Authors { get; set; }

		public List<FontDataObject> Fonts { get; set; }

		/// <summary>
		/// Holds the same type, so related families can carry further nested families when the
		/// server sends them.
		/// </summary>
		public List<FontFamilyDataObject> RelatedFontFamilies { get; set; }

		[JsonProperty(PropertyName = "webFonts")]
		public List<WebFontProviderDataObject> WebfontProviders { get; set; }

		public List<FontStylisticSet> FontStylisticSets { get; set; }

		public List<string> FontTypographies { get; set; }

		public List<string> FontFigures { get; set; }

		public List<string> FontCases { get; set; }

		[JsonProperty(PropertyName = "rtl")]
		public int FlagRtl { get; set; }

		public bool IsRtl => FlagRtl == 1;

		[JsonIgnore]
		public string SuggestionText => Name;


		public override string ToString()
		{
			return base.ToString() + ", Name: " + Name;
		}
	}
}
