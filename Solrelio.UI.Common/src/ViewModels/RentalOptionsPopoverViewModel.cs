using Belvodex.Gettext.Utilities;
using Belvodex.MVVM.Core;
using Solrelio.API;
using Solrelio.API.Common.DataObjects.Fonts;
using Solrelio.API.Services;
using FontService = Solrelio.API.Services.FontService;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Solrelio.UI.Common.ViewModels
{

    /// <summary>
    /// The rental options popover view model.
    /// </summary>
    public sealed class RentalOptionsPopoverViewModel : AbstractViewModel
    {

        /// <summary>
        /// Shared fallback list used while no subscription is known, so the view still shows a
        /// single "not shared" entry.
        /// </summary>
        private static readonly List<SubscriptionSharingViewModel> DefaultSharingsList = new List<SubscriptionSharingViewModel> {
            new SubscriptionSharingViewModel(null, Translator.@_("Not shared."), false, false)
        };

        /// <summary>
        /// Starts true so the popover shows as busy until the first update finishes.
        /// </summary>
        private bool _isProcessing = true;

        private bool _isAutoRenewProcessing;

        private bool? _isAutoRenew;

        private string _priceInfo;

        private bool _isActionAvailable;

        private string _actionTitle;

        /// <summary>
        /// Held weakly so this popover does not keep the subscription alive; once it is collected,
        /// Subscription reads as null.
        /// </summary>
        private WeakReference<SubscriptionViewModel> _subscription;

        private CancellationTokenSource _tokenSource;

        /// <summary>
        /// Gets or sets the subscription.
        /// </summary>
        /// <value>
        /// The subscription.
        /// </value>
        public SubscriptionViewModel Subscription
        {
            get
            {
                SubscriptionViewModel viewModel = null;
                // Returns null both when nothing was set and when the target has been collected.
                return _subscription?.TryGetTarget(out viewModel) == true ? viewModel : null;
            }

            set
            {
                if (value == null)
                {
                    // Clearing only notifies when a subscription was held, so repeated nulls raise
                    // no event.
                    if (_subscription != null)
                    {
                        _subscription = null;
                        RaiseNotifyPropertyChanged(() => Subscription);
                    }
                    return;
                }

                // A new weak reference is made only for a different subscription or when none is
                // held.
                if ((_subscription != null && !Equals(Subscription, value)) || _subscription == null)
                {
                    _subscription = new WeakReference<SubscriptionViewModel>(value);
                    RaiseNotifyPropertyChanged(() => Subscription);
                }
            }
        }

        /// <summary>
        /// Gets or sets the is processing.
        /// </summary>
        /// <value>
        /// The is processing.
        /// </value>
        public bool IsProcessing { get { return _isProcessing; } set { _isProcessing = value; RaiseNotifyPropertyChanged(() => IsProcessing); } }

        /// <summary>
        /// Gets or sets the is auto renew processing.
        /// </summary>
        /// <value>
        /// The is auto renew processing.
        /// </value>
        public bool IsAutoRenewProcessing { get { return _isAutoRenewProcessing; } set { _isAutoRenewProcessing = value; RaiseNotifyPropertyChanged(() => IsAutoRenewProcessing); } }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is auto renew.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is auto renew; otherwise, <c>false</c>.
        /// </value>
        public bool? IsAutoRenew { get { return _isAutoRenew ?? Subscription?.IsAutoRenew ?? false; } set { _isAutoRenew = value; RaiseNotifyPropertyChanged(() => IsAutoRenew); } }

        /// <summary>
        /// Gets or sets the price information.
        /// </summary>
        /// <value>
        /// The price information.
        /// </value>
        public string PriceInfo { get { return _priceInfo; } set { _priceInfo = value; RaiseNotifyPropertyChanged(() => PriceInfo); } }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is action available.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is action available; otherwise, <c>false</c>.
        /// </value>
        public bool IsActionAvailable { get { return _isActionAvailable; } set { _isActionAvailable = value; RaiseNotifyPropertyChanged(() => IsActionAvailable); } }

        /// <summary>
        /// Gets or sets the action title.
        /// </summary>
        /// <value>
        /// The action title.
        /// </value>
        public string ActionTitle { get { return _actionTitle; } set { _actionTitle = value; RaiseNotifyPropertyChanged(() => ActionTitle); } }

        /// <summary>
        /// Falls back to the shared default list when there is no subscription or it has no
        /// sharings.
        /// </summary>
        public List<SubscriptionSharingViewModel> Sharings => Subscription?.Sharings ?? DefaultSharingsList;

        #region Construction/Disposal

        public RentalOptionsPopoverViewModel(SubscriptionViewModel subscription)
        {
            Subscription = subscription;
        }

        #endregion

        /// <summary>
        /// Updates the meta information series.
        /// </summary>
        /// <param name="fontService">The font service.</param>
        /// <returns>Data response.</returns>
        public async Task UpdateMetaInformationAsync(IFontService fontService)
        {
            // Set before the try so the finally block always clears it, even when no subscription
            // is set.
            IsProcessing = true;
            CancellationTokenSource tokenSource = null;

            try {

                // Cancel any existing update
                CancelUpdateMetaInformation();

                // Reset view model to initial state
                ResetViewModel();

                // Setup cancellation token source
                _tokenSource = tokenSource = new CancellationTokenSource();

                // With no subscription, the view stays reset and the finally block ends
                // processing.
                if (Subscription is null)
                {
                    return;
                }

                // Update subscription state
                var isFontOnly = false;

                // Setup request object
                var metaInfoRequest = new FontService.ListMetaInfoRequest();

                // Add font family request
                metaInfoRequest.AddRequestItem(MetaInfoIntent.OverviewRental, Subscription.FontFamilyId);

                // If we have a font id add a font specific request
                if (Subscription.FontId != null)
                {
                    // A font id means the family entry supplies the action and the font entry
                    // supplies the price.
                    isFontOnly = true;
                    // The family request is kept in font mode too, so both entries come back in
                    // one response.
                    metaInfoRequest.AddRequestItem(MetaInfoIntent.OverviewRental, Subscription.FontFamilyId, Subscription.FontId);
                }

                // Query meta information list
                try
                {
                    // ConfigureAwait(true) returns to the calling context so the property updates
                    // below run on the UI thread.
                    var response = await ApiClient.ApiCall(async () => await fontService.ListMetaInfo(metaInfoRequest, "small", _tokenSource.Token)).ConfigureAwait(true);

                    // Update meta information
                    foreach (var item in response.MetaInfo)
                    {
                        // Make sure to only use those information that are fitting here
                        if (isFontOnly) {

                            // Font family
                            if (string.IsNullOrWhiteSpace(item.FontId)) {
                                // In font mode the family entry only enables the action and sets
                                // its title.
                                ActionTitle = item.ActionTitle;
                                IsActionAvailable = true;
                                continue;
                            }

                            // Current font
                            PriceInfo = item.ActionSubtitle;
                            // Any entry with a font id is taken as the current font; if several
                            // arrive, the last price wins.
                            continue;
                        }

                        // Font familiy
                        if (string.IsNullOrWhiteSpace(item.FontId)) {
                            // For a whole family no action is offered; only the family price is
                            // shown.
                            IsActionAvailable = false;
                            PriceInfo = item.ActionSubtitle;
                        }
                    }

                }
                catch (OperationCanceledException)
                {
                    // Ignore, this will happen due the context switch to UI later
                }

            } finally {
                // Runs after cancellation, errors and the early return alike, so the busy state
                // never sticks; a call cancelled by a newer one leaves it to that call.
                if (_tokenSource == null || _tokenSource == tokenSource)
                {
                    IsProcessing = false;
                }
            }
        }

        /// <summary>
        /// Resets the view model to initial state
        /// </summary>
        public void ResetViewModel()
        {
            IsActionAvailable = false;
            IsProcessing      = true;
            IsAutoRenewProcessing = false;
            // Null lets IsAutoRenew fall back to the subscription value again.
            IsAutoRenew           = null;
            PriceInfo       = null;
            ActionTitle     = null;
        }

        /// <summary>
        /// Cancels the update meta information.
        /// </summary>
        public void CancelUpdateMetaInformation()
        {
            // Cancels the running request; the token source is then dropped without being
            // disposed.
            _tokenSource?.Cancel();
            _tokenSource = null;
        }

    }

}
