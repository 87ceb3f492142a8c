/*
 * Localized shared-font badge text and the empty-list title and hint, each translated once when
 * the class initializes.
 */
using Belvodex.Gettext.Utilities;

namespace Solrelio.UI.Pages.Translations
{
	public static class SharedFontsStrings
	{
		public static readonly string Shared = Translator.Translate("Shared");
		public static readonly string NoSharedFontsFound = Translator.Translate("No Shared Fonts Found");
		public static readonly string NoSharedFontsFoundDetail = Translator.Translate("You share fonts for reduced price with your co-workers.");
	}
}
