/*
 * Keeps a local collection of the signed-in user's umbrella items in step with the server, and
 * runs rental, download and web-font subscription actions against it. A login or token refresh
 * triggers a full refresh and then starts a one-second heartbeat timer; a logout stops the timer
 * and empties the collection. Each server response passes through
 * UpdateUmbrellaItemsCollectionWithDataObjects, which applies the items on the dispatcher captured
 * at construction, schedules the next synchronization and stores the server timestamp that the
 * next list request sends. The heartbeat refreshes only once that scheduled time has passed.
 */
using Belvodex.Commons.Async;
using Belvodex.Commons.Data;
using Belvodex.Gettext.Utilities;
using Belvodex.MVVM.Core;
using Solrelio.API;
using Solrelio.API.Common.DataObjects.Users;
using Solrelio.API.Services;
using FontService = Solrelio.API.Services.FontService;
using UserService = Solrelio.API.Services.UserService;
using Solrelio.Auth;
using Solrelio.Data.Common.Models.User;
using Solrelio.Rentals.Collections;
using Solrelio.Rentals.Dialogs;
using log4net;
using SimpleInjector;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Solrelio.Rentals
{
	public sealed class RentalService : IRentalService
	{
		/// <summary>
		/// Added to a subscription's expiry time, so the resync runs shortly after the subscription
		/// lapses rather than exactly at that moment.
		/// </summary>
		private const int UMBRELLA_SYNC_WAIT_MILLIS = 5000; 			// Five seconds
		/// <summary>
		/// Longest gap between synchronizations, used when no active subscription expires sooner.
		/// </summary>
		private const int UMBRELLA_SYNC_INTERVAL_MILLIS = 300000;			// Five minutes
		/// <summary>
		/// The heartbeat only compares the clock with the schedule, so a short period costs little.
		/// </summary>
		private const int HEARTBEAT_TIMER_INTERVAL_MILLIS = 1000;			// One second

		/// <summary>
		/// Re-entrancy guard for the heartbeat. The async void callback returns to the timer at its
		/// first await, so a refresh that takes longer than one period would otherwise be started
		/// again by the next tick.
		/// </summary>
		private bool _isTimerCallbackRunning;
		private Timer? _heartbeatTimer;

		/// <summary>
		/// Thread that constructed the service; collection batches are marshalled to it, because
		/// API continuations use ConfigureAwait(false) and may resume on pool threads.
		/// </summary>
		private readonly Dispatcher _dispatcher;

		private readonly Container _container;
		private readonly IAuthSession _authSession;
		private readonly IFontService _fontService;
		private readonly IUserService _userService;
		private readonly IMvvmWindowService _windowService;
		private readonly IMvvmMessageBoxService _messageBoxService;
		private readonly IMvvmFileDialogService _fileDialogService;

		/// <summary>
		/// Server timestamp of the last applied response, sent with the next list request; null
		/// until the first response arrives, and again after logout.
		/// </summary>
		private long? _lastUmbrellaItemsRefreshTimestamp;

		private static readonly ILog Logger = LogManager.GetLogger(typeof(RentalService));

		public event EventHandler<RentalActionEventArgs>? RentalActionPerformed;

		public UserUmbrellaItemsCollection UmbrellaItemsCollection { get; } = new();
		public AsyncTaskNotifier LoadingNotifier { get; } = new(watchBusyState: true);

		/// <summary>
		/// Starts at construction time and is replaced after every applied response, including the
		/// refresh that precedes InstallTimers.
		/// </summary>
		private DateTime _nextUmbrellaSynchronizeTime = DateTime.UtcNow;

		public RentalService(Container container, 
							 IAuthSession authSession, 
							 IFontService fontService, 
							 IUserService userService, 
						  	 IMvvmWindowService windowService,
							 IMvvmMessageBoxService messageBoxService,
							 IMvvmFileDialogService fileDialogService)
		{
			_dispatcher = Dispatcher.CurrentDispatcher;

			_container = container;
			_authSession = authSession;
			_fontService = fontService;
			_userService = userService;
			_windowService = windowService;
			_messageBoxService = messageBoxService;
			_fileDialogService = fileDialogService;

			_authSession.LoginStateChanged += AuthSession_LoginStateChanged;
		}

		/// <summary>
		/// Refresh is awaited before InstallTimers, so the timer's immediate first tick sees a
		/// schedule computed from fresh data instead of triggering a second refresh.
		/// </summary>
		private async void AuthSession_LoginStateChanged(object? sender, LoginStateChangeEventArgs e)
		{
			switch (e.StateChangeReason)
			{
				case LoginStateChangeReason.RefreshToken:
				case LoginStateChangeReason.Login:
					await RefreshUmbrellaItemsAsync(quiet: false).ConfigureAwait(false);
					InstallTimers();
					break;

				// Stops the heartbeat and then clears items and timestamp, so the next login
				// starts from an empty collection and a null timestamp.
				case LoginStateChangeReason.Logout:
					UninstallTimers();
					InvalidateUmbrellaItemsCollection();
					break;

				default:
					break;
			}
		}

		private void InvalidateUmbrellaItemsCollection()
		{
			// Cleared inside an update batch: the per-kind views, active counts and lookup table are
			// rebuilt only when a batch ends, so a bare Clear left the previous user's items there.
			UmbrellaItemsCollection.BeginUpdate();
			UmbrellaItemsCollection.Clear();
			UmbrellaItemsCollection.EndUpdate();
			// Without this reset, the next user's first list request would carry the previous
			// session's timestamp.
			_lastUmbrellaItemsRefreshTimestamp = null;
			Logger.Debug("Invalidated UmbrellaItems collection.");
		}

		public async Task RefreshUmbrellaItemsAsync(bool quiet = false, CancellationToken cancellationToken = default)
		{
			// Running inside LoadingNotifier exposes the refresh as CurrentTask, which
			// GetUmbrellaItemAsync waits on before reading the collection.
			await LoadingNotifier.RunActionAsync(async token =>
			{
				Logger.Debug($"Refreshing UmbrellaItems; timestamp = {_lastUmbrellaItemsRefreshTimestamp}...");
				var response = await ApiClient.ApiCall(() => _userService.ListUserUmbrellaItems(output: "full", timestamp: _lastUmbrellaItemsRefreshTimestamp, cancellationToken: cancellationToken)).ConfigureAwait(false);
				Logger.Debug($"Returned {response.UserUmbrellaItems.Count} UmbrellaItems after refresh.");

				UpdateUmbrellaItemsCollectionWithDataObjects(response.UserUmbrellaItems, response.ServerTimestamp);
				
				Logger.Debug("Done refreshing UmbrellaItems.");

				// The notifier delegate must return a value; the refresh only changes the
				// collection, so it yields null.
				return (object?)null;

			}, quiet).ConfigureAwait(false);
		}

		/// <summary>
		/// If a refresh is in progress, for example the one started at login, the lookup waits for
		/// it so it does not read a half-loaded collection.
		/// </summary>
		public async Task<UserUmbrellaItem?> GetUmbrellaItemAsync(string fontFamilyId, string? fontId = null, CancellationToken cancellationToken = default)
		{
			var runningTask = LoadingNotifier.CurrentTask;
			if (runningTask != null)
			{
				await runningTask.ConfigureAwait(false);
			}

			return UmbrellaItemsCollection.GetUmbrellaItem(fontFamilyId, fontId);
		}

		/// <summary>
		/// Only queries the server and wraps the result; the umbrella collection is not touched.
		/// </summary>
		public async Task<MetaInfoCollection> ListMetaInfoForRequestAsync(FontService.ListMetaInfoRequest listRequest, CancellationToken cancellationToken = default)
		{
			var response = await ApiClient.ApiCall(() => _fontService.ListMetaInfo(listRequest, "small", cancellationToken)).ConfigureAwait(false);
			return new MetaInfoCollection(response.MetaInfo);
		}
		
		/// <summary>
		/// Returns true after applying the returned item and false on any exception. A null
		/// umbrellaItemId throws inside the try, so it also yields false rather than propagating.
		/// </summary>
		public async Task<bool> DeleteTrialSubscriptionAsync(string umbrellaItemId,
															 string fontFamilyId,
															 string? fontId,
															 CancellationToken cancellationToken = default)
		{
			try
			{
				var deleteRequest = UserService.SubscriptionRequest.CreateDeleteTrialSubscriptionRequest(fontFamilyId, fontId);
				var response = await ApiClient.ApiCall(() => _userService.UpdateTrialSubscription(umbrellaItemId ?? throw new ArgumentNullException(nameof(umbrellaItemId)), deleteRequest, cancellationToken: cancellationToken)).ConfigureAwait(false);

				UpdateUmbrellaItemsCollectionWithDataObject(response.UserUmbrellaItem, response.ServerTimestamp);

				return true;
			}
			catch (Exception)
			{
			}

			return false;
		}

		/// <summary>
		/// Invokes the appropriate handler for the rental action (e.g. perform
		/// login request and display the appropriate modal rental dialog).
		/// </summary>
		public async Task<bool> HandleRentalActionRequestAsync(RentalActionRequest request)
		{
			// Any action type other than the two handled ones throws ArgumentOutOfRangeException.
			return request.ActionType switch
			{
				RentalActionTypes.ModalDialog => await PerformRentalActionWithUIAsync(request).ConfigureAwait(false),
				RentalActionTypes.Download => await PerformDownloadActionWithUIAsync(request).ConfigureAwait(false),
				_ => throw new ArgumentOutOfRangeException()
			};
		}
		
		/// <summary>
		/// Continuations keep the caller's context (ConfigureAwait(true)) because dialogs and
		/// message boxes are shown after each await. Returns false if login is declined or the save
		/// dialog is cancelled.
		/// </summary>
		private async Task<bool> PerformDownloadActionWithUIAsync(RentalActionRequest request, CancellationToken token = default)
		{
			if (await _authSession.EnsureLoggedInAsync(showLoginDialog: true).ConfigureAwait(true))
			{
				var dialogSettings = new FileDialogSettings
				{
					DefaultExtension = "zip",
					DialogTitle = Translator._("Choose destination to save fonts"),
					FileName = $"{request.FontName}.zip",
					Filter = Translator._("Zip Files (*.zip)|*.zip|All Files (*.*)|*.*"),
					IsOverwritePrompt = true
				};

				var dialogResult = _fileDialogService.ShowSaveFileDialog(_windowService.MainWindowViewModel, dialogSettings);

				if (!dialogResult.IsSuccess)
				{
					return false;
				}

				// Overwriting is allowed because the save dialog already asked the user to confirm
				// replacing an existing file.
				bool success = await PerformDownloadActionAsync(fontFamilyId: request.FontFamilyId,
																fontId: request.FontId,
																targetFileName: dialogResult.FileName,
																overwriteTarget: true,
																cancellationToken: token).ConfigureAwait(true);

				// success is false for any failure inside PerformDownloadActionAsync, since it
				// swallows exceptions; the user only sees the generic error box.
				if (success)
				{
					_messageBoxService.ShowMessageBox(_windowService.MainWindowViewModel,
													  Translator.Format("{0} was saved to {1}.", request.FontName, dialogResult.FileName),
													  Translator._("Download completed"),
													  MvvmButtons.Ok,
													  MvvmDialogTypes.Information,
													  MvvmDialogResult.None);
				}
				else
				{
					_messageBoxService.ShowMessageBox(_windowService.MainWindowViewModel, 
													  Translator.Format("Error downloading {0}. Please try again.", request.FontName),
													  Translator._("Download error"), 
													  MvvmButtons.Ok,
													  MvvmDialogTypes.Error,
													  MvvmDialogResult.None);
				}

				return success;
			}

			return false;
		}

		/// <summary>
		/// True only when the dialog closes with Ok; a declined login or any other dialog result
		/// gives false.
		/// </summary>
		private async Task<bool> PerformRentalActionWithUIAsync(RentalActionRequest request)
		{
			if (await _authSession.EnsureLoggedInAsync(showLoginDialog: true).ConfigureAwait(true))
			{
				var rentalDialog = _container.GetInstance<FontRentalDialogViewModel>();
				rentalDialog.PopulateWithRentalRequest(request);
				return await _windowService.ShowDialogAsync(rentalDialog, _windowService.MainWindowViewModel) == MvvmDialogResult.Ok;
			}

			return false;
		}

		/// <summary>
		/// The two null checks run before the try, so they throw to the caller, while network or
		/// file failures afterwards return false. A fontId selects a single-font zip; otherwise the
		/// whole family is downloaded with trial set to 0.
		/// </summary>
		public async Task<bool> PerformDownloadActionAsync(string fontFamilyId,
														   string? fontId = null,
														   string? targetFileName = null,
														   bool overwriteTarget = false,
														   CancellationToken cancellationToken = default)
		{
			if (fontFamilyId == null)
			{
				throw new ArgumentNullException(nameof(fontFamilyId));
			}

			if (targetFileName == null)
			{
				throw new ArgumentNullException(nameof(targetFileName));
			}

			try
			{
				HttpContent response;
				if (fontId != null)
				{
					response = await ApiClient.ApiCall(() => _fontService.DownloadFontZip(fontId, cancellationToken)).ConfigureAwait(false);
				}
				else
				{
					response = await ApiClient.ApiCall(() => _fontService.DownloadFontFamily(fontFamilyId, trial: 0, cancellationToken)).ConfigureAwait(false);
				}

				await response.WriteToFileAsync(targetFileName, overwriteTarget).ConfigureAwait(false);
				return true;
			}
			catch (Exception)
			{
			}
			
			return false;
		}

		/// <summary>
		/// Unlike the delete and download paths, API exceptions propagate to the caller. The event
		/// is raised after the collection update, so handlers see the new state; sharingEmails is
		/// not forwarded in the event args.
		/// </summary>
		public async Task<bool> PerformRentalActionAsync(string fontFamilyId,
														 string? fontId = null,
														 bool? isTrial = null,
														 bool? isAutoRenew = null,
														 string[]? sharingEmails = null,
														 CancellationToken cancellationToken = default)
		{
			var rentalRequest = UserService.SubscriptionRequest.CreateRentalRequest(fontFamilyId, fontId, isTrial, isAutoRenew, sharingEmails);
			var response = await ApiClient.ApiCall(() => _userService.PerformSubscription(rentalRequest, cancellationToken: cancellationToken)).ConfigureAwait(false);

			UpdateUmbrellaItemsCollectionWithDataObjects(response.UserUmbrellaItems, response.ServerTimestamp);
			OnRentalActionPerformed(new RentalActionEventArgs(fontFamilyId, fontId, isTrial, isAutoRenew));

			return true;
		}

		/// <summary>
		/// Same flow as PerformRentalActionAsync, but it updates the existing item identified by
		/// umbrellaItemId and applies the single item returned.
		/// </summary>
		public async Task<bool> PerformUpdateActionAsync(string umbrellaItemId,
														 string fontFamilyId,
														 string? fontId = null,
														 bool? isTrial = null,
														 bool? isAutoRenew = null,
														 string[]? sharingEmails = null,
														 CancellationToken cancellationToken = default)
		{
			var rentalRequest = UserService.SubscriptionRequest.CreateRentalRequest(fontFamilyId, fontId, isTrial, isAutoRenew, sharingEmails);
			var response = await ApiClient.ApiCall(() => _userService.UpdateSubscription(umbrellaItemId, rentalRequest, cancellationToken: cancellationToken)).ConfigureAwait(false);

			UpdateUmbrellaItemsCollectionWithDataObject(response.UserUmbrellaItem, response.ServerTimestamp);
			OnRentalActionPerformed(new RentalActionEventArgs(fontFamilyId, fontId, isTrial, isAutoRenew));
			
			return true;
		}

		/// <summary>
		/// Differs from UpgradeWebFontSubscriptionAsync only in calling UpdateWebFontSubscription
		/// instead of UpgradeWebFontSubscription; both send the same auto-upgrade request.
		/// </summary>
		public async Task<bool> SetWebFontAutoUpgradeAsync(string umbrellaItemId,
														   string fontFamilyId,
														   string fontId,
														   bool isAutoUpgrade,
														   CancellationToken cancellationToken = default)
		{
			var rentalRequest = UserService.SubscriptionRequest.CreateWebFontAutoUpgradeRequest(fontFamilyId, fontId, isAutoUpgrade);
			var response = await _userService.UpdateWebFontSubscription(umbrellaItemId, rentalRequest, cancellationToken: cancellationToken).ConfigureAwait(false);

			UpdateUmbrellaItemsCollectionWithDataObject(response.UserUmbrellaItem, response.ServerTimestamp);
			OnRentalActionPerformed(new RentalActionEventArgs(fontFamilyId, fontId));

			return true;
		}

		public async Task<bool> UpgradeWebFontSubscriptionAsync(string umbrellaItemId,
																string fontFamilyId,
																string fontId,
																bool isAutoUpgrade,
																CancellationToken cancellationToken = default)
		{
			var rentalRequest = UserService.SubscriptionRequest.CreateWebFontAutoUpgradeRequest(fontFamilyId, fontId, isAutoUpgrade);
			var response = await _userService.UpgradeWebFontSubscription(umbrellaItemId, rentalRequest, cancellationToken: cancellationToken).ConfigureAwait(false);

			UpdateUmbrellaItemsCollectionWithDataObject(response.UserUmbrellaItem, response.ServerTimestamp);
			OnRentalActionPerformed(new RentalActionEventArgs(fontFamilyId, fontId));

			return true;
		}

		public async Task<bool> PerformWebFontRemoveAsync(string umbrellaItemId,
														  string fontFamilyId,
														  string fontId,
														  CancellationToken cancellationToken = default)
		{
			// Removal goes through the same UpdateWebFontSubscription call as the auto-upgrade
			// setting, with a remove request instead.
			var rentalRequest = UserService.SubscriptionRequest.CreateWebFontRemoveRequest(fontFamilyId, fontId);
			var response = await _userService.UpdateWebFontSubscription(umbrellaItemId, rentalRequest, cancellationToken: cancellationToken).ConfigureAwait(false);

			UpdateUmbrellaItemsCollectionWithDataObject(response.UserUmbrellaItem, response.ServerTimestamp);
			OnRentalActionPerformed(new RentalActionEventArgs(fontFamilyId, fontId));

			return true;
		}

		private void UpdateUmbrellaItemsCollectionWithDataObject(UserUmbrellaItemDataObject? dataObject, long responseServerTimestamp)
		{
			// Wraps the single item in a one-element array so it shares the batch path, including
			// rescheduling and timestamp storage.
			UpdateUmbrellaItemsCollectionWithDataObjects(new[] { dataObject! }, responseServerTimestamp);
		}

		private void UpdateUmbrellaItemsCollectionWithDataObjects(IEnumerable<UserUmbrellaItemDataObject>? dataObjects, long responseServerTimestamp)
		{
			// Invoke is synchronous, so the batch is applied before the next synchronization time
			// is computed from the collection's contents.
			_dispatcher.Invoke(new Action(() =>
			{
				UmbrellaItemsCollection.BeginUpdate();
				try
				{
					if (dataObjects != null)
					{
						foreach (var dataObject in dataObjects)
						{
							UmbrellaItemsCollection.AddOrUpdate(UserUmbrellaItem.CreateFromDataObject(dataObject));
						}
					}
				}
				finally
				{
					// EndUpdate is in finally so the batch is closed even if creating an item
					// throws; the collection's derived views are rebuilt only when a batch ends.
					UmbrellaItemsCollection.EndUpdate();
				}
			}));

			NextUmbrellaSynchronizeTime = ComputeNextUmbrellaSynchronizeTime();

			// The timestamp is stored even when dataObjects is null, so an empty response still
			// advances it.
			_lastUmbrellaItemsRefreshTimestamp = responseServerTimestamp;
		}
		
		private DateTime ComputeNextUmbrellaSynchronizeTime()
		{
			// Example: at 12:00:00 the candidate is 12:05:00. A subscription expiring at 12:02:00
			// moves it to 12:02:05, and another expiring at 12:01:00 then moves it to 12:01:05;
			// expired subscriptions are ignored.
			var candidate = DateTime.UtcNow.AddMilliseconds(UMBRELLA_SYNC_INTERVAL_MILLIS);

			// Compute a synchronization candidate time, which is the latest synchronization time,
			// unless an active subscription of an underlying umbrella item is expected to expire sooner.
			// In that case, we want to schedule a synchronization after that subscription expires (hence,
			// current subscription status will be correctly sync'ed).
			foreach (var umbrellaItem in UmbrellaItemsCollection)
			{
				var activeSubscription = umbrellaItem.ActiveSubscription;
				if (activeSubscription != null &&
					activeSubscription.ExpiresTime > DateTime.UtcNow &&
					candidate > activeSubscription.ExpiresTime)
				{
					candidate = activeSubscription.ExpiresTime.AddMilliseconds(UMBRELLA_SYNC_WAIT_MILLIS);
				}
			}

			return candidate;
		}

		private DateTime NextUmbrellaSynchronizeTime
		{
			get
			{
				return _nextUmbrellaSynchronizeTime;
			}
			// Every reschedule is logged at Info level, which shows when the heartbeat will next
			// refresh.
			set
			{
				_nextUmbrellaSynchronizeTime = value;
				Logger.Info($"Next umbrella items synchronization scheduled at {value} UTC.");
			}
		}

		private void OnRentalActionPerformed(RentalActionEventArgs eventArgs)
		{
			// Handlers run synchronously on whatever thread finished the action, which may be a
			// pool thread after ConfigureAwait(false).
			RentalActionPerformed?.Invoke(this, eventArgs);
		}

		#region Private Heartbeat Timer

		private void InstallTimers()
		{
			// Repeated login or token-refresh events would otherwise leave several timers running
			// at once.
			UninstallTimers();		// Make sure we are in a clean state...

			// dueTime 0 makes the first tick run at once; later ticks follow every second.
			_heartbeatTimer = new Timer(HeartbeatTimerCallbackAsync, state: null, dueTime: 0, period: HEARTBEAT_TIMER_INTERVAL_MILLIS);
		}

		private void UninstallTimers()
		{
			_heartbeatTimer?.Dispose();
			_heartbeatTimer = null;
		}

		/// <summary>
		/// async void to fit the TimerCallback signature. Exceptions are caught and logged here,
		/// and the guard is cleared in finally so a failed refresh does not stop later ticks.
		/// </summary>
		private async void HeartbeatTimerCallbackAsync(object? state)
		{
			if (_isTimerCallbackRunning)
			{
				return;
			}

			_isTimerCallbackRunning = true;

			try
			{
				var currentTime = DateTime.UtcNow;

				// Example: with the schedule at 12:05:00, ticks before then do nothing, and the
				// first tick after it refreshes, which then sets a new schedule.
				if (NextUmbrellaSynchronizeTime < currentTime)
				{
					await UmbrellaItemsSynchronizeTimerCallbackAsync().ConfigureAwait(false);
				}
			}
			catch (Exception ex)
			{
				Logger.Warn($"Exception in HeartbeatTimer: {ex.Message}", ex);
			}
			finally
			{
				_isTimerCallbackRunning = false;
			}
		}

		private async Task UmbrellaItemsSynchronizeTimerCallbackAsync()
		{
			Logger.Debug("UmbrellaItemsSynchronizeTimer Tick");
			try
			{
				// A quiet refresh is passed to the notifier. Only cancellation is handled here;
				// other exceptions reach the heartbeat's catch and are logged there.
				await RefreshUmbrellaItemsAsync(quiet: true).ConfigureAwait(false);
			}
			catch (OperationCanceledException)
			{
				Logger.Warn("UmbrellaItemsSynchronizeTimer operation was cancelled.");
			}
		}

		#endregion		// #region Private Heartbeat Timer
	}
}
