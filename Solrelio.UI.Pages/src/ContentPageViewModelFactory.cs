/*
 * Maps each ContentPages value to the view model type that shows it and resolves that type from
 * the SimpleInjector container. The container's registration decides whether each call returns a
 * new instance or a shared one. Six pages (WebView, FontsInUse, FoundryBanners and the three
 * account pages) all resolve the same WebViewViewModel type.
 */
using Belvodex.MVVM.Core;
using Solrelio.UI.Common;
using SimpleInjector;
using System;
using Solrelio.UI.Pages.Collections;
using Solrelio.UI.Pages.Common;
using Solrelio.UI.Pages.Discover;
using Solrelio.UI.Pages.MyLibrary;
using Solrelio.UI.Pages.Store;

namespace Solrelio.UI.Pages
{
	public class ContentPageViewModelFactory : IContentPageViewModelFactory
	{
		private readonly Container _container;

		public ContentPageViewModelFactory(Container container)
		{
			// The container is kept and queried on every call; no view model is resolved in
			// advance.
			_container = container;
		}

		public IMvvmViewModel CreateContentPageViewModel(ContentPages contentPage)
		{
			switch (contentPage)
			{
				case ContentPages.Rentals:
					return _container.GetInstance<RentalsBrowserViewModel>();

				case ContentPages.FreeTrials:
					return _container.GetInstance<FreeTrialsBrowserViewModel>();

				case ContentPages.SharedFonts:
					return _container.GetInstance<SharedFontsBrowserViewModel>();

				case ContentPages.Webfonts:
					return _container.GetInstance<WebFontsManagerViewModel>();

				case ContentPages.Storefront:
					return _container.GetInstance<StorefrontViewModel>();

				case ContentPages.FontsBrowser:
					return _container.GetInstance<FontsBrowserViewModel>();

				case ContentPages.FontDetail:
					return _container.GetInstance<FontDetailViewModel>();

				case ContentPages.FoundriesBrowser:
					return _container.GetInstance<FoundriesBrowserViewModel>();

				case ContentPages.FoundryDetail:
					return _container.GetInstance<FoundryDetailViewModel>();

				case ContentPages.CuratedCollectionsBrowser:
					return _container.GetInstance<CuratedCollectionsBrowserViewModel>();

				case ContentPages.CuratedCollectionDetail:
					return _container.GetInstance<CuratedCollectionDetailViewModel>();

				case ContentPages.CollectionBrowser:
					return _container.GetInstance<CollectionBrowserViewModel>();

				// These six values share one view model type. The registration of WebViewViewModel
				// decides whether they also share one instance.
				case ContentPages.WebView:
				case ContentPages.FontsInUse:
				case ContentPages.FoundryBanners:
				case ContentPages.AccountOverview:
				case ContentPages.AccountReports:
				case ContentPages.AccountRedeem:
					return _container.GetInstance<WebViewViewModel>();

				case ContentPages.LogoPage:
					return _container.GetInstance<LogoPageViewModel>();

				// A ContentPages value with no case here throws instead of returning null, so
				// every new page needs its own case.
				default:
					throw new ArgumentOutOfRangeException(nameof(contentPage));
			}
		}
	}
}
