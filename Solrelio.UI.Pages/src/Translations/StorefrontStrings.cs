/*
 * Localized section titles and the "See All >" link text for the storefront, each translated once
 * when the class initializes.
 */
using Belvodex.Gettext.Utilities;

namespace Solrelio.UI.Pages.Translations
{
	public static class StorefrontStrings
	{
		public static readonly string NewestFonts = Translator.Translate("Newest Fonts");
		public static readonly string Bestsellers = Translator.Translate("Bestsellers");
		public static readonly string WellKeptSecrets = Translator.Translate("Well-kept Secrets");
		public static readonly string SeeAll = Translator.Translate("See All >");
		public static readonly string CuratedCollections = Translator.Translate("Curated Collections");
	}
}
