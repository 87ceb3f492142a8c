/*
 * Localized texts for the collection browser's empty state and its no-longer-updated state. Each
 * is translated once, when the class initializes.
 */
using Belvodex.Gettext.Utilities;

namespace Solrelio.UI.Pages.Translations
{
	public static class CollectionBrowserStrings
	{
		public static readonly string CollectionIsEmpty = Translator.Translate("Collection is empty");
		public static readonly string CollectionIsEmptyDetail = Translator.Translate("You can add some fonts to this collection via fonts browser.");
		public static readonly string FollowedCollectionDeleted = Translator.Translate("This collection is no longer updated by its original owner.");
	}
}
