/*
 * Holds the main menu's labels, each translated once when the class is first used and kept in a
 * static readonly field. The three section headings are upper-cased after translation, while the
 * entries under them keep the translator's casing.
 */
using Belvodex.Gettext.Utilities;

namespace Solrelio.Translations
{
    public class MainMenuStrings
    {
        /// <summary>
        /// ToUpper without arguments uses the current culture, so upper-casing follows whatever
        /// culture is active when the class is initialised.
        /// </summary>
        public static readonly string MyLibrary = Translator.Translate("My Library").ToUpper();
        public static readonly string Rental = Translator.Translate("Rental");
        public static readonly string FreeTrial = Translator.Translate("Free Trial");
        public static readonly string Shared = Translator.Translate("Shared");
        public static readonly string Webfonts = Translator.Translate("Webfonts");

        public static readonly string Store = Translator.Translate("Store").ToUpper();
        public static readonly string Storefront = Translator.Translate("Storefront");
        public static readonly string Fonts = Translator.Translate("Fonts");
        public static readonly string Foundries = Translator.Translate("Foundries");
        public static readonly string Discover = Translator.Translate("Discover");
        public static readonly string FontsInUse = Translator.Translate("Fonts In Use");
        public static readonly string FoundryBanners = Translator.Translate("Foundry Banners");
        public static readonly string CuratedCollections = Translator.Translate("Curated Collections");

        /// <summary>
        /// The source text here is "My Collections", not "Collections".
        /// </summary>
        public static readonly string Collections = Translator.Translate("My Collections").ToUpper();
        public static readonly string Favourites = Translator.Translate("Favourites");
        public static readonly string AddNewCollection = Translator.Translate("Add New Collection");
    }
}
