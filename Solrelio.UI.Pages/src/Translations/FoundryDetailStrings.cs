/*
 * Localized labels for the foundry detail page, translated once when the class initializes.
 */
using Belvodex.Gettext.Utilities;

namespace Solrelio.UI.Pages.Translations
{
	public static class FoundryDetailStrings
	{
		public static readonly string Designers = Translator.Translate("Designers");
		public static readonly string Website = Translator.Translate("Website");
	}
}
