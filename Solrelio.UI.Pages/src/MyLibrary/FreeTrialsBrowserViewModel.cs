/*
 * The free-trial variant of the library browser. It feeds the base class the rental service's
 * FreeTrialUmbrellaItems and reads each item's TrialSubscription, so mode filtering, sorting and
 * display all use the trial's state. It also supplies the translated breadcrumbs, the page texts
 * and the three sort options.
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
    /// <summary>
    /// The attribute names LibraryCollectionBrowserPage as the view type for this view model.
    /// </summary>
    [WpfView(typeof(LibraryCollectionBrowserPage))]
    public sealed class FreeTrialsBrowserViewModel : AbstractLibraryCollectionBrowserViewModel
    {
        public FreeTrialsBrowserViewModel(IRentalService rentalService, IFontService fontService) : base(rentalService, fontService, rentalService.UmbrellaItemsCollection.FreeTrialUmbrellaItems)
        {
        }

        /// <summary>
        /// A new array is built on each read. Both crumbs have null commands.
        /// </summary>
        public override Tuple<ICommand, string>[] Breadcrumbs => new[]
        {
            new Tuple<ICommand, string>(null, Translator.Translate("My Library")),
            new Tuple<ICommand, string>(null, Translator.Translate("Free Trial")),
        };

        /// <summary>
        /// The keys must match the cases in the base class's sort switch; the labels are translated
        /// once per instance.
        /// </summary>
        public override IList<KeyValuePair<string, string>> SortingOptions { get; } = new List<KeyValuePair<string, string>>() {
            new KeyValuePair<string, string>("newest", Translator.Translate("Sort Newest")),
            new KeyValuePair<string, string>("oldest", Translator.Translate("Sort Oldest")),
            new KeyValuePair<string, string>("az", Translator.Translate("Sort A-Z"))
        };

        public override ContentPages ContentPage { get; } = ContentPages.FreeTrials;

        public override string CollectionPageTitle { get; } = FreeTrialsStrings.FreeTrial;

        public override string EmptyCollectionMessage { get; } = FreeTrialsStrings.NoFreeTrialsFound;

        public override string EmptyCollectionDetailMessage { get; } = FreeTrialsStrings.NoFreeTrialsFoundDetail;

        /// <summary>
        /// The trial subscription is the one that decides whether an item counts as active or
        /// expired on this page.
        /// </summary>
        protected override UserSubscription GetSubscriptionFromUmbrellaItem(UserUmbrellaItem umbrellaItem)
        {
            return umbrellaItem.TrialSubscription;
        }
    }
}
