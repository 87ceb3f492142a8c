/*
 * Localized labels shared by several pages, such as the sorting label, the filter reset and status
 * words. Because the fields are static readonly, each is translated once, when the class
 * initializes, so a later language change does not update them.
 */
using Belvodex.Gettext.Utilities;

namespace Solrelio.UI.Pages.Translations
{
	public static class CommonStrings
	{
		public static readonly string SortByLabel = Translator.Translate("Sort by:");
		public static readonly string ClearAllFilters = Translator.Translate("Clear All Filters");
		public static readonly string ShowMoreFonts = Translator.Translate("Show More Fonts");
		public static readonly string NotAvailable = Translator.Translate("Not Available");
		public static readonly string Foundries = Translator.Translate("Foundries");
		public static readonly string Everything = Translator.Translate("Everything");
		public static readonly string Active = Translator.Translate("Active");
		public static readonly string Expired = Translator.Translate("Expired");
	}
}
