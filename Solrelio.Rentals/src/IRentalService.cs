/*
 * Declares the rental service contract: an umbrella item collection with a loading notifier, a
 * rental action event, and async operations to refresh and query items, rent, update, download,
 * delete trials, and remove or upgrade web fonts. Every operation accepts a cancellation token
 * except HandleRentalActionRequestAsync.
 */
using Belvodex.Commons.Async;
using Solrelio.API.Services;
using FontService = Solrelio.API.Services.FontService;
using Solrelio.Data.Common.Models;
using Solrelio.Data.Common.Models.User;
using Solrelio.Rentals.Collections;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Solrelio.Rentals
{
    /// <summary>
    /// None is zero, so a default RentalIntent means no intent.
    /// </summary>
    public enum RentalIntent
    {
        None = 0,
        Rental = 1,
        Trial = 2
    }

    public enum RentalActionTypes
    {
        /// <summary>
        /// ModalDialog is zero, so it is the default value of RentalActionTypes.
        /// </summary>
        ModalDialog = 0,
        Download = 1
    }

    public interface IRentalService
    {
        AsyncTaskNotifier LoadingNotifier { get; }

        UserUmbrellaItemsCollection UmbrellaItemsCollection { get; }

        event EventHandler<RentalActionEventArgs> RentalActionPerformed;

        Task RefreshUmbrellaItemsAsync(bool quiet = false, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// fontFamilyId and fontId form the same pair that
        /// UserUmbrellaItemsCollection.CreateLookupKey combines; fontId may be omitted for a
        /// family-level item.
        /// </summary>
        Task<UserUmbrellaItem> GetUmbrellaItemAsync(string fontFamilyId, string fontId = null, CancellationToken cancellationToken = default(CancellationToken));

        Task<MetaInfoCollection> ListMetaInfoForRequestAsync(FontService.ListMetaInfoRequest listRequest, CancellationToken cancellationToken = default(CancellationToken));

        Task<bool> DeleteTrialSubscriptionAsync(string umbrellaItemId, string fontFamilyId, string fontId, CancellationToken cancellationToken = default(CancellationToken));

        Task<bool> HandleRentalActionRequestAsync(RentalActionRequest request);

        Task<bool> PerformDownloadActionAsync(string fontFamilyId, string fontId = null, string targetFileName = null, bool overwriteTarget = false, CancellationToken cancellationToken = default(CancellationToken));

        Task<bool> PerformRentalActionAsync(string fontFamilyId, string fontId = null, bool? isTrial = null, bool? isAutoRenew = null, string[] sharingEmails = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Unlike PerformRentalActionAsync, this targets an existing item through umbrellaItemId
        /// alongside the family and font ids.
        /// </summary>
        Task<bool> PerformUpdateActionAsync(string umbrellaItemId, string fontFamilyId, string fontId = null, bool? isTrial = null, bool? isAutoRenew = null, string[] sharingEmails = null, CancellationToken cancellationToken = default(CancellationToken));

        Task<bool> PerformWebFontRemoveAsync(string umbrellaItemId, string fontFamilyId, string fontId, CancellationToken cancellationToken = default(CancellationToken));

        Task<bool> SetWebFontAutoUpgradeAsync(string umbrellaItemId, string fontFamilyId, string fontId, bool isAutoUpgrade, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Takes the same identifiers and auto-upgrade choice as SetWebFontAutoUpgradeAsync.
        /// </summary>
        Task<bool> UpgradeWebFontSubscriptionAsync(string umbrellaItemId, string fontFamilyId, string fontId, bool isAutoUpgrade, CancellationToken cancellationToken = default(CancellationToken));
    }
}
