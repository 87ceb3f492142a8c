/*
 * Localized free-trial badge text and the empty-list title and hint, each translated once when the
 * class initializes.
 */
using Belvodex.Gettext.Utilities;

namespace Solrelio.UI.Pages.Translations
{
	public static class FreeTrialsStrings
	{
		public static readonly string FreeTrial = Translator.Translate("Free Trial");
		public static readonly string NoFreeTrialsFound = Translator.Translate("No Free Trials Found");
		public static readonly string NoFreeTrialsFoundDetail = Translator.Translate("You can test fonts for free via Storefront section.");
	}
}
