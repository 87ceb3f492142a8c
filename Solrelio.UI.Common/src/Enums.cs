/*
 * Two enums name the application's content pages and its kinds of web view, and each numbers its
 * members from zero in declaration order.
 */
namespace Solrelio.UI.Common
{
    public enum ContentPages
    {
        Rentals=0,
        FreeTrials,
        SharedFonts,
        Webfonts,
        Storefront,
        FontsBrowser,
        FontDetail,
        FoundriesBrowser,
        FoundryDetail,
        FontsInUse,
        FoundryBanners,
        CuratedCollectionsBrowser,
        CuratedCollectionDetail,
        CollectionBrowser,
        WebView,
        AccountOverview,
        AccountReports,
        AccountRedeem,
        /// <summary>
        /// The page with the application's name, shown at start and after sign-out.
        /// </summary>
        LogoPage
    }

    /// <summary>
    /// Shared names differ in value: AccountOverview is 15 in ContentPages but 0 here, so a cast
    /// between the two enums mismatches.
    /// </summary>
    public enum WebViewTypes
    {
        AccountOverview=0,
        AccountReports,
        AccountRedeem,
        AccountPayment,
        LostPassword,
        Registration,
        DiscoverFoundryBanners,
        DiscoverFontsInUse
    }
}
