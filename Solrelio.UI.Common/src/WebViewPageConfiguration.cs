namespace Solrelio.UI.Common
{

    using Solrelio.API.Common;
    using Belvodex.Gettext.Utilities;
    using System;

    /// <summary>
    /// Configuration object for <see cref="ContentPages.WebView" /> message
    /// </summary>
    public sealed class WebViewPageConfiguration
    {

        /// <summary>
        /// Gets or sets the address URL.
        /// </summary>
        /// <value>
        /// The address URL.
        /// </value>
        public string AddressUrl { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the content page.
        /// </summary>
        /// <value>
        /// The content page.
        /// </value>
        public ContentPages ContentPage { get; set; } = ContentPages.WebView;

        #region Construction / Disposal

        /// <summary>
        /// Initializes a new instance of the <see cref="WebViewPageConfiguration"/> class.
        /// </summary>
        /// <param name="addressUrl">The address URL.</param>
        /// <param name="title">The title.</param>
        public WebViewPageConfiguration(string addressUrl, string title = null)
        {
            // Both values are stored as given; a null address or title is not rejected here.
            AddressUrl = addressUrl;
            Title      = title;
        }

        /// <summary>
        /// Sets up configuration
        /// </summary>
        /// <param name="webViewType">Web view type.</param>
        /// <param name="parameter">Optional configuration parameter.</param>
        /// <returns>Configuration object</returns>
        public static WebViewPageConfiguration ConfigurationForViewType(WebViewTypes webViewType, object parameter = null)
        {
            // Each web view type maps to one URL and translated title; an unknown value throws
            // rather than opening an empty page.
            switch (webViewType)
            {
                case WebViewTypes.AccountOverview:
                    return new WebViewPageConfiguration(SolrelioUrlBuilder.BuildAccountUrl(), Translator.Translate("Account Information"));
                case WebViewTypes.AccountReports:
                    // A non-string parameter becomes null through the as cast before it reaches
                    // the URL builder.
                    return new WebViewPageConfiguration(SolrelioUrlBuilder.BuildAccountReportsUrl(parameter as string), Translator.Translate("Reports"));
                case WebViewTypes.AccountRedeem:
                    return new WebViewPageConfiguration(SolrelioUrlBuilder.BuildAccountRedeemUrl(), Translator.Translate("Redeem"));
                case WebViewTypes.AccountPayment:
                    return new WebViewPageConfiguration(SolrelioUrlBuilder.BuildAccountPaymentUrl(), Translator.Translate("Payment"));
                case WebViewTypes.LostPassword:
                    return new WebViewPageConfiguration(SolrelioUrlBuilder.BuildLostPasswordUrl(), Translator.Translate("Restore Password"));
                case WebViewTypes.Registration:
                    return new WebViewPageConfiguration(SolrelioUrlBuilder.BuildRegistrationUrl(), Translator.Translate("Registration"));
                case WebViewTypes.DiscoverFoundryBanners:
                    // Foundry banners and fonts in use are shown on their own content pages
                    // instead of the default web view page.
                    return new WebViewPageConfiguration(SolrelioUrlBuilder.BuildDiscoverFoundryBannerUrl(), Translator.Translate("Foundry Banners")) { ContentPage = ContentPages.FoundryBanners };
                case WebViewTypes.DiscoverFontsInUse:
                    return new WebViewPageConfiguration(SolrelioUrlBuilder.BuildDiscoverFontsInUseUrl(), Translator.Translate("Fonts In Use")) { ContentPage = ContentPages.FontsInUse };
                default:
                    // Adding a new web view type requires a case here, or showing it will throw.
                    throw new ArgumentOutOfRangeException(nameof(webViewType), webViewType, null);
            }
        }

        #endregion

    }

}
