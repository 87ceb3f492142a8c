/*
 * Sets up the shared-fonts page of My Library: it hands the base browser the rental service's
 * shared umbrella items and takes each item's subscription from its SharedSubscription. It also
 * fixes the breadcrumbs, sort choices, title and empty-collection messages that the base browser
 * shows for this page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Belvodex.Gettext.Utilities;
using Belvodex.MVVM.Wpf;
using Solrelio.API.Services;
using Solrelio.Data.Common.Models.User;
using Solrelio.Rentals;
using Solrelio.UI.Common;
using Solrelio.UI.Pages.Translations;

namespace Solrelio.UI.Pages.MyLibrary
{
    [WpfView(typeof(LibraryCollectionBrowserPage))]
    public sealed class SharedFontsBrowserViewModel : AbstractLibraryCollectionBrowserViewModel
    {
        /// <summary>
        /// The page shows only the fonts shared with the user, each judged by its shared
        /// subscription.
        /// </summary>
        public SharedFontsBrowserViewModel(IRentalService rentalService, IFontService fontService) : base(rentalService, fontService, rentalService.UmbrellaItemsCollection.SharedUmbrellaItems)
        {
        }

        /// <summary>
        /// Expression-bodied, so a new array is built and its labels are translated again on every
        /// read; both crumbs carry a null command.
        /// </summary>
        public override Tuple<ICommand, string>[] Breadcrumbs => new[]
        {
            new Tuple<ICommand, string>(null, Translator.Translate("My Library")),
            new Tuple<ICommand, string>(null, Translator.Translate("Shared")),
        };

        /// <summary>
        /// Each entry pairs a fixed sort key with a label; unlike the breadcrumbs, the labels are
        /// translated only once, when the view model is built.
        /// </summary>
        public override IList<KeyValuePair<string, string>> SortingOptions { get; } = new List<KeyValuePair<string, string>>() {
            new KeyValuePair<string, string>("newest", Translator.Translate("Sort Newest")),
            new KeyValuePair<string, string>("oldest", Translator.Translate("Sort Oldest")),
            new KeyValuePair<string, string>("az", Translator.Translate("Sort A-Z"))
        };

        public override ContentPages ContentPage { get; } = ContentPages.SharedFonts;

        /// <summary>
        /// The title and both empty-collection messages are read from SharedFontsStrings once, at
        /// construction.
        /// </summary>
        public override string CollectionPageTitle { get; } = SharedFontsStrings.Shared;

        public override string EmptyCollectionMessage { get; } = SharedFontsStrings.NoSharedFontsFound;

        public override string EmptyCollectionDetailMessage { get; } = SharedFontsStrings.NoSharedFontsFoundDetail;

        protected override UserSubscription GetSubscriptionFromUmbrellaItem(UserUmbrellaItem umbrellaItem)
        {
            return umbrellaItem.SharedSubscription;
        }
    }
}
