/*
 * Localized rental badge text and the empty-list title and hint, translated once when the class
 * initializes.
 */
using Belvodex.Gettext.Utilities;

namespace Solrelio.UI.Pages.Translations
{
	public static class RentalsStrings
	{
		public static readonly string Rental = Translator.Translate("Rental");
		public static readonly string NoFontRentalsFound = Translator.Translate("No Font Rentals Found");
		public static readonly string NoFontRentalsFoundDetail = Translator.Translate("You can rent some fonts via Storefront section.");
	}
}
