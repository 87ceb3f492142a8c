/*
 * Lists rented fonts through the shared library collection browser, supplying rental-specific
 * titles, breadcrumbs, sort choices and empty-state text. The base class receives the rental
 * umbrella items and reads each item's subscription through the override at the end.
 */
using Belvodex.Gettext.Utilities;
using Solrelio.API.Services;
using Solrelio.Data.Common.Models.User;
using Solrelio.Rentals;
using Solrelio.UI.Common;
using Solrelio.UI.Pages.Translations;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Solrelio.UI.Pages.MyLibrary
{
    [Belvodex.MVVM.Wpf.WpfView(typeof(LibraryCollectionBrowserPage))]
    public sealed class RentalsBrowserViewModel : AbstractLibraryCollectionBrowserViewModel
    {
        /// <summary>
        /// Builds a new two-level trail on every read, translating both labels each time; neither
        /// crumb has a command attached.
        /// </summary>
        public override Tuple<ICommand, string>[] Breadcrumbs =>
            new Tuple<ICommand, string>[] { new Tuple<ICommand, string>(null, Translator.Translate("My Library")), new Tuple<ICommand, string>(null, Translator.Translate("Rental")) };

        /// <summary>
        /// Never assigned, so it keeps the enum's default value.
        /// </summary>
        public override ContentPages ContentPage { get; }

        /// <summary>
        /// The keys are fixed sort identifiers, while the labels are translated once when the
        /// instance is created.
        /// </summary>
        public override IList<KeyValuePair<string, string>> SortingOptions { get; } = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("newest", Translator.Translate("Sort Newest")),
            new KeyValuePair<string, string>("oldest", Translator.Translate("Sort Oldest")),
            new KeyValuePair<string, string>("az", Translator.Translate("Sort A-Z")),
        };

        public override string CollectionPageTitle { get; } = RentalsStrings.Rental;

        public override string EmptyCollectionMessage { get; } = RentalsStrings.NoFontRentalsFound;

        public override string EmptyCollectionDetailMessage { get; } = RentalsStrings.NoFontRentalsFoundDetail;

        /// <summary>
        /// The same rental service also supplies the collection of umbrella items to display.
        /// </summary>
        public RentalsBrowserViewModel(IRentalService rentalService, IFontService fontService)
            : base(rentalService, fontService, rentalService.UmbrellaItemsCollection.RentalUmbrellaItems)
        {
        }

        /// <summary>
        /// Picks the rental subscription rather than any other subscription the item may hold.
        /// </summary>
        protected override UserSubscription GetSubscriptionFromUmbrellaItem(UserUmbrellaItem umbrellaItem) => umbrellaItem.RentalSubscription;
    }
}
