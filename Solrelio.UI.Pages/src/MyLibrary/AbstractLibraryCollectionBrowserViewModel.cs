/*
 * Builds the list behind a library page and keeps it current. On activation it subscribes to the
 * rental service's item collection. It then rebuilds CollectionItemsSource from
 * UmbrellaItemsSource, filtered by the active mode, and starts a one-second timer that refreshes
 * each item's expiration counters. Each rebuild runs between BeginUpdate and EndUpdate. When the
 * collection reports it is no longer updating, meta info for every listed item is fetched in one
 * batch and applied to each view model. Sorting goes through the ListCollectionView's sort
 * descriptions whenever SortingKey changes. The rental and trial commands send a request to the
 * rental service and rebuild the list after a successful non-download action.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Belvodex.MVVM.Core;
using Solrelio.API;
using Solrelio.API.Collections;
using Solrelio.API.Common.DataObjects.Fonts;
using Solrelio.API.Services;
using Solrelio.API.Services.FontService;
using Solrelio.Data.Common.Models.User;
using Solrelio.Rentals;
using Solrelio.Rentals.Collections;
using Solrelio.UI.Common;
using Solrelio.UI.Pages.Store;
using Solrelio.UI.Pages.Support;

namespace Solrelio.UI.Pages.MyLibrary
{
    public abstract class AbstractLibraryCollectionBrowserViewModel : ContentPageViewModelBase, ILibraryCollectionBrowserViewModel
    {
        /// <summary>
        /// Set while a tick is walking the items, so a tick that arrives meanwhile returns at once
        /// instead of running a second pass.
        /// </summary>
        private bool _isTimerUpdating;
        /// <summary>
        /// Render-priority timer with a one-second interval. It runs only between Activated and
        /// Deactivated.
        /// </summary>
        private readonly DispatcherTimer _uiUpdateTimer;

        protected AbstractLibraryCollectionBrowserViewModel(IRentalService rentalService, IFontService fontService, IEnumerable<UserUmbrellaItem> umbrellaItemsSource)
        {
            RentalService = rentalService;
            UmbrellaItemsSource = umbrellaItemsSource;

            // Hooked up before any rebuild, so that every finished rebuild triggers a meta info
            // request for the new items.
            CollectionItemsSource.UpdatingChanged += CollectionItemsSource_UpdatingChanged;
            CollectionViewSource = new ListCollectionView(CollectionItemsSource);

            RentalOptionsHandler = new RentalOptionsPopoverHandler(this, rentalService, fontService);
            // Must be subscribed before SortingKey is assigned on the next step, so the default
            // key fills the sort descriptions. CollectionViewSource has to exist by then, because
            // the sort update reads its SortDescriptions.
            PropertyChanged += AbstractLibraryCollectionBrowserViewModel_PropertyChanged;

            // If DefaultSortingKey is not one of "az", "newest" or "oldest", the sort update
            // throws from here.
            SortingKey = DefaultSortingKey;

            _uiUpdateTimer = new DispatcherTimer(DispatcherPriority.Render)
            {
                Interval = new TimeSpan(0, 0, 1)
            };
            _uiUpdateTimer.Tick += UserInterfaceUpdateTimer_Tick;

            // Activated and Deactivated pair up the service subscription and the timer, so neither
            // outlives the page being active.
            Activated += AbstractLibraryCollectionBrowserViewModel_Activated;
            Deactivated += AbstractLibraryCollectionBrowserViewModel_Deactivated;
        }

        private LibraryCollectionMode _activeCollectionMode;

        public LibraryCollectionMode ActiveCollectionMode
        {
            get => _activeCollectionMode;
            // A real change rebuilds the list for the new mode and scrolls to the top.
            // IsCollectionEmpty is raised as well, because the filtered count can change.
            protected set
            {
                if (_activeCollectionMode == value)
                {
                    return;
                }

                // The field is assigned before the rebuild, because
                // RefreshUmbrellaItemsCollectionFromSource filters on _activeCollectionMode.
                _activeCollectionMode = value;

                RefreshUmbrellaItemsCollectionFromSource(true);

                RaiseNotifyPropertyChanged(nameof(ActiveCollectionMode));
                RaiseNotifyPropertyChanged(nameof(IsCollectionEmpty));
            }
        }

        private string _sortingKey;

        public string SortingKey
        {
            get => _sortingKey;
            set
            {
                // Equals also handles a null old or new value. A new value reaches
                // UpdateSortDescriptionsForSortingKey through the PropertyChanged handler. An
                // unsupported key throws there after the field has already been stored.
                if (Equals(_sortingKey, value))
                {
                    return;
                }

                _sortingKey = value;
                RaiseNotifyPropertyChanged(nameof(SortingKey));
            }
        }

        public RentalOptionsPopoverHandler RentalOptionsHandler { get; }

        public abstract IList<KeyValuePair<string, string>> SortingOptions { get; }

        /// <summary>
        /// Must be one of the keys handled by UpdateSortDescriptionsForSortingKey.
        /// </summary>
        protected virtual string DefaultSortingKey => "newest";

        public virtual bool IsCollectionModeSwitchVisible => true;

        public abstract string CollectionPageTitle { get; }

        public abstract string EmptyCollectionMessage { get; }

        public abstract string EmptyCollectionDetailMessage { get; }

        private CollectionView _collectionViewSource;

        public CollectionView CollectionViewSource
        {
            get => _collectionViewSource;
            set
            {
                _collectionViewSource = value;

                RaiseNotifyPropertyChanged(nameof(CollectionViewSource));
            }
        }

        /// <summary>
        /// Computed on each read, so it is raised explicitly after each rebuild and after each mode
        /// change.
        /// </summary>
        public bool IsCollectionEmpty => !CollectionItemsSource.Any();

        /// <summary>
        /// Each read creates a new command instance.
        /// </summary>
        public ICommand SwitchCollectionModeCommand => new DelegatingCommand<string>(SwitchCollectionModeCommand_ExecuteAction);

        public ICommand DeleteUmbrellaItemCommand => new DelegatingCommand<UserUmbrellaItemViewModel>(DeleteUmbrellaItemCommand_ExecuteAction);

        /// <summary>
        /// The parameter is read as a font family id string; a non-string parameter gives null.
        /// </summary>
        public ICommand ShowFontDetailCommand => this.CreateShowContentPageCommand(ContentPages.FontDetail, p => new FontDetailPageConfiguration(p as string));

        public ICommand RentalCommand => new DelegatingCommand<object>(RentalCommand_ExecuteAction);

        public ICommand TrialCommand => new DelegatingCommand<object>(TrialCommand_ExecuteAction);

        public UpdatableObservableCollection<UserUmbrellaItemViewModel> CollectionItemsSource { get; } = new UpdatableObservableCollection<UserUmbrellaItemViewModel>();

        protected IRentalService RentalService { get; }

        protected IEnumerable<UserUmbrellaItem> UmbrellaItemsSource { get; }

        /// <summary>
        /// In Active and Expired modes the filter dereferences the returned subscription's IsActive
        /// or IsExpired, so it must not be null there.
        /// </summary>
        protected abstract UserSubscription GetSubscriptionFromUmbrellaItem(UserUmbrellaItem umbrellaItem);

        private void AbstractLibraryCollectionBrowserViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The literal matches nameof(SortingKey), so only sorting key changes re-sort the
            // view.
            if (e.PropertyName == "SortingKey")
            {
                UpdateSortDescriptionsForSortingKey();
            }
        }

        protected virtual UserUmbrellaItemViewModel CreateViewModelFromUmbrellaItem(UserUmbrellaItem umbrellaItem, UserSubscription subscription)
        {
            return UserUmbrellaItemViewModel.CreateFromUmbrellaItem(umbrellaItem, subscription);
        }

        /// <summary>
        /// Two request items per view model, keyed by family and font id.
        /// UpdateViewModelWithMetaInfo later reads exactly these two intents back.
        /// </summary>
        protected virtual void AddMetaRequestItemForViewModel(ListMetaInfoRequest request, UserUmbrellaItemViewModel viewModel)
        {
            request.AddRequestItem(MetaInfoIntent.OverviewRental, viewModel.FontFamilyId, viewModel.FontId);
            request.AddRequestItem(MetaInfoIntent.OverviewTrial, viewModel.FontFamilyId, viewModel.FontId);
        }

        /// <summary>
        /// The dictionary must contain both OverviewRental and OverviewTrial entries, otherwise the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        protected virtual void UpdateViewModelWithMetaInfo(UserUmbrellaItemViewModel viewModel, Dictionary<MetaInfoIntent, MetaInfoItemDataObject> metaInfos)
        {
            // On a null dictionary IsMetaInfoIncomplete is left as it was.
            if (metaInfos == null)
            {
                return;
            }

            // The rental info is wired to RentalCommand and the trial info to TrialCommand.
            viewModel.Subscription.OptionsCommand = RentalOptionsHandler.ShowPopoverCommand;

            // IsMetaInfoIncomplete is cleared only after both loads return. If either lookup
            // throws, the flag stays set.
            viewModel.Subscription.LoadMetaInformation(metaInfos[MetaInfoIntent.OverviewRental], RentalCommand, viewModel);
            viewModel.Subscription.LoadMetaInformation(metaInfos[MetaInfoIntent.OverviewTrial], TrialCommand, viewModel);

            viewModel.IsMetaInfoIncomplete = false;
        }

        private void UpdateSortDescriptionsForSortingKey()
        {
            // Cleared first so that only one description applies. For example, switching from "az"
            // to "oldest" leaves just StartedTime ascending.
            SortDescriptionCollection sortDescriptions = CollectionViewSource.SortDescriptions;
            sortDescriptions.Clear();

            // The property paths are resolved against UserUmbrellaItemViewModel;
            // "Subscription.StartedTime" walks into the item's subscription.
            switch (SortingKey)
            {
                case "az":
                    sortDescriptions.Add(new SortDescription("FontName", ListSortDirection.Ascending));
                    break;

                case "newest":
                    sortDescriptions.Add(new SortDescription("Subscription.StartedTime", ListSortDirection.Descending));
                    break;

                case "oldest":
                    sortDescriptions.Add(new SortDescription("Subscription.StartedTime", ListSortDirection.Ascending));
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(SortingKey), "This sorting option is not supported.");
            }
        }

        /// <summary>
        /// Acts only when IsUpdating has gone false, so one request is built per finished batch
        /// rather than per item change. An empty collection still sends an empty request.
        /// </summary>
        private async void CollectionItemsSource_UpdatingChanged(object sender, EventArgs e)
        {
            if (sender is UpdatableObservableCollection<UserUmbrellaItemViewModel> viewModelCollection && viewModelCollection.IsUpdating == false)
            {
                ListMetaInfoRequest listMetaRequest = new ListMetaInfoRequest();
                foreach (UserUmbrellaItemViewModel viewModel in viewModelCollection)
                {
                    AddMetaRequestItemForViewModel(listMetaRequest, viewModel);
                }

                // Continuing on the captured context keeps the view model updates on the UI
                // thread.
                await UpdateMetaInfoWithListMetaRequest(listMetaRequest).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Results are matched against the collection as it is when the reply arrives. Items for
        /// which GetMetaInfo returns null are skipped and keep their current state.
        /// </summary>
        private async Task UpdateMetaInfoWithListMetaRequest(ListMetaInfoRequest listMetaRequest, UpdatableObservableCollection<UserUmbrellaItemViewModel> collection = null)
        {
            try
            {
                collection = collection ?? CollectionItemsSource;

                // Only OperationCanceledException is swallowed; any other exception leaves the
                // method.
                MetaInfoCollection result =
                    await ApiClient.ApiCall(() => RentalService.ListMetaInfoForRequestAsync(listMetaRequest, CancellationToken.None)).ConfigureAwait(true);

                if (result != null)
                {
                    foreach (UserUmbrellaItemViewModel viewModel in collection)
                    {
                        Dictionary<MetaInfoIntent, MetaInfoItemDataObject> metaInfos = result
                            .GetMetaInfo(viewModel.FontFamilyId, viewModel.FontId);
                        if (metaInfos != null)
                        {
                            UpdateViewModelWithMetaInfo(viewModel, metaInfos);
                        }
                    }
                }
            }
            catch (OperationCanceledException) { }
        }

        private void UserInterfaceUpdateTimer_Tick(object sender, EventArgs e)
        {
            if (_isTimerUpdating)
            {
                return;
            }

            _isTimerUpdating = true;

            try
            {
                foreach (UserUmbrellaItemViewModel item in CollectionItemsSource)
                {
                    // Runs on the dispatcher thread, so items are updated in place without
                    // marshalling.
                    item.UpdateExpirationCounters();
                }
            }
            finally
            {
                _isTimerUpdating = false;
            }
        }

        private void AbstractLibraryCollectionBrowserViewModel_Activated(object sender, EventArgs e)
        {
            // Subscribing on each activation and unsubscribing on each deactivation keeps exactly
            // one handler attached while the page is active.
            RentalService.UmbrellaItemsCollection.UpdatingChanged += UmbrellaItemsCollection_UpdatingChanged;

            // Rebuilds right away, so changes the service made while the page was inactive show
            // up.
            RefreshUmbrellaItemsCollectionFromSource(true);

            _uiUpdateTimer.Start();
        }

        private void AbstractLibraryCollectionBrowserViewModel_Deactivated(object sender, EventArgs e)
        {
            // Stopping the timer and detaching here means service updates made while the page is
            // hidden cause no rebuilds.
            _uiUpdateTimer.Stop();

            RentalService.UmbrellaItemsCollection.UpdatingChanged -= UmbrellaItemsCollection_UpdatingChanged;
        }

        private void UmbrellaItemsCollection_UpdatingChanged(object sender, EventArgs eventArgs)
        {
            if (sender is UserUmbrellaItemsCollection collection &&
                collection.IsUpdating == false)
            {
                // Service-driven rebuilds do not scroll, so the user keeps their place in the
                // list.
                RefreshUmbrellaItemsCollectionFromSource();
            }
        }

        /// <summary>
        /// Throws away all view models and creates them again from the source. For example, in
        /// Active mode with three source items where one subscription is not active, two view
        /// models are added. In Everything mode no case matches, so every item is added.
        /// </summary>
        private void RefreshUmbrellaItemsCollectionFromSource(bool scrollToTop = false)
        {
            // The finally block ends the update even if a subclass hook throws, so the updating
            // flag is always reset.
            CollectionItemsSource.BeginUpdate();

            try
            {
                CollectionItemsSource.Clear();

                foreach (UserUmbrellaItem umbrellaItem in UmbrellaItemsSource)
                {
                    UserSubscription subscription = GetSubscriptionFromUmbrellaItem(umbrellaItem);

                    switch (_activeCollectionMode)
                    {
                        case LibraryCollectionMode.Active:
                            if (!subscription.IsActive)
                            {
                                continue;
                            }
                            break;

                        case LibraryCollectionMode.Expired:
                            if (!subscription.IsExpired)
                            {
                                continue;
                            }
                            break;
                    }

                    UserUmbrellaItemViewModel viewModel = CreateViewModelFromUmbrellaItem(umbrellaItem, subscription);
                    CollectionItemsSource.Add(viewModel);
                }
            }
            finally
            {
                CollectionItemsSource.EndUpdate();
            }

            // Raised after EndUpdate, once the collection holds its final contents.
            RaiseNotifyPropertyChanged(nameof(IsCollectionEmpty));

            if (scrollToTop)
            {
                // LibraryCollectionBrowserPage.HandleControlMessage handles this message by
                // scrolling its main scroll viewer to the top.
                SendControlMessage("scrollViewer.scrollTop");
            }
        }

        private void SwitchCollectionModeCommand_ExecuteAction(string mode)
        {
            // "active" and "expired" pick those modes; any other value, null included, shows
            // everything.
            switch (mode)
            {
                case "active":
                    ActiveCollectionMode = LibraryCollectionMode.Active;
                    break;

                case "expired":
                    ActiveCollectionMode = LibraryCollectionMode.Expired;
                    break;

                default:
                    ActiveCollectionMode = LibraryCollectionMode.Everything;
                    break;
            }
        }

        private async void DeleteUmbrellaItemCommand_ExecuteAction(UserUmbrellaItemViewModel umbrellaItem)
        {
            // IsProcessing is set for the duration of the delete. The finally block clears it even
            // when the delete throws.
            umbrellaItem.IsProcessing = true;

            try
            {
                await RentalService.DeleteTrialSubscriptionAsync(umbrellaItem.Id, umbrellaItem.FontFamilyId, umbrellaItem.FontId, CancellationToken.None).ConfigureAwait(true);

                // The rebuild runs only after the delete completes without throwing.
                RefreshUmbrellaItemsCollectionFromSource(true);
            }
            finally
            {
                umbrellaItem.IsProcessing = false;
            }
        }

        private async void TrialCommand_ExecuteAction(object parameter)
        {
            // The parameter must be a UserUmbrellaItemViewModel; anything else becomes null, which
            // CreateRentalActionRequest cannot take.
            RentalActionRequest actionRequest = CreateRentalActionRequest(true, parameter as UserUmbrellaItemViewModel);

            // Download requests do not change the subscription list, so they skip the rebuild.
            if (await RentalService.HandleRentalActionRequestAsync(actionRequest).ConfigureAwait(true) &&
                actionRequest.ActionType != RentalActionTypes.Download)
            {
                RefreshUmbrellaItemsCollectionFromSource(true);
            }
        }

        private async void RentalCommand_ExecuteAction(object parameter)
        {
            // Same flow as the trial command, but the request is built for a rental.
            RentalActionRequest actionRequest = CreateRentalActionRequest(false, parameter as UserUmbrellaItemViewModel);

            if (await RentalService.HandleRentalActionRequestAsync(actionRequest).ConfigureAwait(true) &&
                actionRequest.ActionType != RentalActionTypes.Download)
            {
                RefreshUmbrellaItemsCollectionFromSource(true);
            }
        }

        /// <summary>
        /// A trial uses ModalTrial in the dialog. A rental uses ModalRental, and becomes a
        /// Download only when the subscription is paid in full. umbrellaItem must not be null.
        /// </summary>
        private static RentalActionRequest CreateRentalActionRequest(bool isTrial, UserUmbrellaItemViewModel umbrellaItem)
        {
            // Worked cases: a trial gives ModalDialog with ModalTrial. A rental whose subscription
            // is paid in full gives Download with ModalRental. A rental that is unpaid or has no
            // subscription gives ModalDialog with ModalRental.
            RentalActionTypes action = RentalActionTypes.ModalDialog;
            MetaInfoIntent metaIntent = MetaInfoIntent.ModalRental;
            if (isTrial)
            {
                metaIntent = MetaInfoIntent.ModalTrial;
            }
            else if (umbrellaItem.Subscription?.IsPaidInFull == true)
            {
                action = RentalActionTypes.Download;
            }

            // IsAutoRenew is false when the subscription is null.
            return new RentalActionRequest(action, umbrellaItem.FontFamilyId, umbrellaItem.FontId)
            {
                MetaIntent = metaIntent,
                IsAutoRenew = umbrellaItem.Subscription?.IsAutoRenew == true,
                FontName = umbrellaItem.FontName,
                FileExtension = umbrellaItem.FileExtension,
                StylesCount = umbrellaItem.StylesCount
            };
        }
    }
}
