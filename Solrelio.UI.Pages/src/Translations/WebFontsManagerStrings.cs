/*
 * Localized title and the empty-state heading and hint for the webfonts manager, each translated
 * once when the class initializes.
 */
using Belvodex.Gettext.Utilities;

namespace Solrelio.UI.Pages.Translations
{
	public static class WebFontsManagerStrings
	{
		public static readonly string WebFontsManager = Translator.Translate("Webfonts");
		public static readonly string NoWebFontsFound = Translator.Translate("Add fonts");
		public static readonly string NoWebFontsFoundDetail = Translator.Translate("Start by adding any font from the list of your active rentals and trials above.");
	}
}
