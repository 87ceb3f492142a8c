/*
 * Localized section labels for the font detail page, each translated once when the class
 * initializes. FoundryDetailStrings translates the same "Designers" text separately.
 */
using Belvodex.Gettext.Utilities;

namespace Solrelio.UI.Pages.Translations
{
	public static class FontDetailStrings
	{
		public static readonly string Foundry = Translator.Translate("Foundry");
		public static readonly string Designers = Translator.Translate("Designers");
		public static readonly string Support = Translator.Translate("Support");
		public static readonly string Keywords = Translator.Translate("Keywords");
		public static readonly string MoreInfo = Translator.Translate("More Info");
		public static readonly string RelatedFontFamilies = Translator.Translate("Related Font Families");
		public static readonly string WebfontsAvailableFrom = Translator.Translate("Webfonts Available From");
	}
}
