/*
 * Holds one-character string constants naming icons for menu entries, the context menu,
 * favourites, web fonts and collection kinds.
 */
namespace Solrelio.UI.Common.Support
{
    public static class SolrelioIcons
    {
        /// <summary>
        /// Being const, each value is compiled into its callers, which must be rebuilt to see a
        /// change.
        /// </summary>
        public const string MenuItemRental = "a";
        public const string MenuItemFreeTrial = "b";
        public const string MenuItemShared = "c";
        public const string MenuItemWebFont = "s";
        public const string MenuItemStorefront = "d";
        public const string MenuItemFonts = "e";
        public const string MenuItemFoundries = "f";
        public const string MenuItemDiscover = "O";
        public const string ContextMenu = "r";
        public const string Favourites = "Q";
        public const string WebFont = "w";
        public const string ExclamationMark = "S";

        public const string CollectionNormal = "h";
        public const string CollectionSharedNormal = "L";
        /// <summary>
        /// This has the same value as Favourites, so comparing values cannot tell these two apart.
        /// </summary>
        public const string CollectionFavourites = "Q";
        public const string CollectionSharedFavourites = "K";
        public const string CollectionFollowed = "J";
        public const string CollectionCreate = "i";
    }
}
