/*
 * Backs the webfonts page by keeping three bound lists: the user's webfont domains, the fonts
 * already set up as webfonts, and the fonts that could still be added. On activation it subscribes
 * to the rental service's umbrella collection and loads domains and webfonts in parallel. It then
 * resets the derived UI state and starts a one-second timer that updates expiration counters;
 * deactivation stops the timer and unsubscribes. Commands create or delete domains, add a webfont,
 * show CSS code for the selected fonts, and hand rent, upgrade, auto-upgrade and remove actions to
 * the rental service, refreshing the lists when one succeeds. Each list has its own lock
 * registered with WPF collection synchronization, and two suppression flags keep the select-all
 * checkbox and the per-font checkboxes from driving each other.
 */
using Belvodex.Commons.Data;
using Belvodex.Gettext.Utilities;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Wpf;
using Solrelio.API;
using Solrelio.API.Collections;
using Solrelio.API.Common;
using Solrelio.API.Common.DataObjects.Fonts;
using Solrelio.API.Services.FontService;
using Solrelio.API.Services.UserService;
using Solrelio.Data.Common.Models;
using Solrelio.Data.Common.Models.Fonts;
using Solrelio.Data.Common.Models.User;
using Solrelio.Rentals;
using Solrelio.Rentals.Collections;
using Solrelio.UI.Common;
using Solrelio.UI.Common.Dialogs;
using Solrelio.UI.Common.ViewModels;
using Solrelio.UI.Pages.Common;
using Solrelio.UI.Pages.Dialogs;
using log4net;
using Nito.AsyncEx;
using SimpleInjector;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace Solrelio.UI.Pages.MyLibrary
{
	[WpfView(typeof(WebFontsManagerPage))]
	public sealed class WebFontsManagerViewModel : ContentPageViewModelBase
	{
		private static readonly ILog Logger = LogManager.GetLogger(typeof(WebFontsManagerViewModel));

		/// <summary>
		/// Resolves a fresh dialog view model per use: the error dialog in the catch blocks and the
		/// CSS code dialog.
		/// </summary>
		private readonly Container _container;
		private readonly Solrelio.API.Services.IUserService _userService;
		private readonly Solrelio.API.Services.IFontService _fontService;
		private readonly IRentalService _rentalService;
		private readonly IMvvmWindowService _windowService;
		/// <summary>
		/// Runs only between activation and deactivation; each tick asks every listed webfont to
		/// update its expiration counters.
		/// </summary>
		private readonly DispatcherTimer _uiUpdateTimer;

		/// <summary>
		/// Starts true so both domain commands are usable; a create or delete sets it false for its
		/// whole run, so a second domain change cannot start until the first finishes.
		/// </summary>
		private bool _canModifyWebFontDomains = true;
		private bool _isSelectAllChecked;
		private bool _isAddWebFontDomainButtonAvailable;
		private string _newWebFontDomainName;
		private bool _isAddWebFontComboBoxEnabled;
		private string _addWebFontComboBoxText;
		private bool _isAddWebFontButtonAvailable;
		private string _selectedWebFontId;
		private string _selectedFontsCountString;
		private bool _isWebFontCollectionEmpty;

		/// <summary>
		/// While true, the IsSelectAllChecked setter ignores writes entirely; it is held during the
		/// select-all loop so a write arriving from that loop cannot start a second broadcast.
		/// </summary>
		private bool _suppressUpdateCheckedState;
		/// <summary>
		/// While true, the IsSelectAllChecked setter stores and raises the value but does not push
		/// it to the fonts; the per-font checkbox command uses it to uncheck select-all without
		/// clearing the other fonts.
		/// </summary>
		private bool _suppressBroadcastCheckedState;

		/// <summary>
		/// One lock per bound collection, handed to EnableCollectionSynchronization; code that
		/// changes a collection must hold the matching lock.
		/// </summary>
		private readonly object _webFontDomainItemsSourceLock = new object();
		private readonly object _availableWebFontsItemsSourceLock = new object();
		private readonly object _webFontsItemsSourceLock = new object();

		public override ContentPages ContentPage { get; } = ContentPages.Webfonts;

		/// <summary>
		/// Builds a new array on every read, translating both labels at that moment; neither crumb
		/// carries a command.
		/// </summary>
		public override Tuple<ICommand, string>[] Breadcrumbs
		{
			get
			{
				return new []
				{
					new Tuple<ICommand, string>(null, Translator.Translate("My Library")),
					new Tuple<ICommand, string>(null, Translator.Translate("Webfonts"))
				};
			}
		}

		public ICommand WebFontsHelpCommand { get; }
		public ICommand GetCssCodeCommand { get; }
		public ICommand CreateWebFontDomainCommand { get; }
		public ICommand DeleteWebFontDomainCommand { get; }
		public ICommand AddWebFontCommand { get; }
		public ICommand WebFontCheckBoxCommand { get; }
		public ICommand WebFontRentCommand { get; }
		public ICommand WebFontUpgradeCommand { get; }
		public ICommand WebFontOptionStartAutoUpgradeCommand { get; }
		public ICommand WebFontOptionStopAutoUpgradeCommand { get; }
		public ICommand WebFontOptionRemoveCommand { get; }

		public ObservableProgressTracker AddWebFontDomainLoadingTracker { get; } = new ObservableProgressTracker();
		public ObservableProgressTracker AddWebFontLoadingTracker { get; } = new ObservableProgressTracker();

		public ObservableCollection<UserWebFontDomainViewModel> WebFontDomainItemsSource { get; } = new ObservableCollection<UserWebFontDomainViewModel>();
		public ObservableCollection<KeyValuePair<string, string>> AvailableWebFontsItemsSource { get; } = new ObservableCollection<KeyValuePair<string, string>>();
		public ObservableCollection<WebFontViewModel> WebFontsItemsSource { get; } = new ObservableCollection<WebFontViewModel>();

		/// <summary>
		/// Setting this broadcasts to every font unless one of the suppression flags is set. For
		/// example, true with three fonts of which one is inactive leaves two selected and the
		/// inactive one deselected.
		/// </summary>
		public bool IsSelectAllChecked
		{
			get { return _isSelectAllChecked; }
			set
			{
				if (_suppressUpdateCheckedState)
					return;

				_isSelectAllChecked = value;
				RaiseNotifyPropertyChanged(nameof(IsSelectAllChecked));

				if (_suppressBroadcastCheckedState)
					return;

				_suppressUpdateCheckedState = true;
				// Inactive fonts are always deselected, even when select-all is being checked.
				foreach (var webFont in WebFontsItemsSource)
					webFont.IsSelected = value && webFont.IsActive;
				_suppressUpdateCheckedState = false;

				// Recounted after the loop because the select-all value alone does not tell how
				// many fonts ended up selected.
				ComputeSelectedFontsCount();
			}
		}

		public string NewWebFontDomainName
		{
			get { return _newWebFontDomainName; }
			set
			{
				_newWebFontDomainName = value;
				RaiseNotifyPropertyChanged(nameof(NewWebFontDomainName));

				// A null, empty or whitespace-only name such as "  " hides the add-domain button.
				IsAddWebFontDomainButtonAvailable = !string.IsNullOrWhiteSpace(value);
			}
		}

		public bool IsAddWebFontDomainButtonAvailable
		{
			get { return _isAddWebFontDomainButtonAvailable; }
			private set
			{
				_isAddWebFontDomainButtonAvailable = value;
				RaiseNotifyPropertyChanged(nameof(IsAddWebFontDomainButtonAvailable));
			}
		}

		public string SelectedWebFontId
		{
			get { return _selectedWebFontId; }
			set
			{
				_selectedWebFontId = value;
				RaiseNotifyPropertyChanged(nameof(SelectedWebFontId));

				// Clearing the selection to null, as a successful add does, hides the add-font
				// button.
				IsAddWebFontButtonAvailable = !string.IsNullOrWhiteSpace(value);
			}
		}

		public bool IsAddWebFontComboBoxEnabled
		{
			get { return _isAddWebFontComboBoxEnabled; }
			set
			{
				_isAddWebFontComboBoxEnabled = value;
				RaiseNotifyPropertyChanged(nameof(IsAddWebFontComboBoxEnabled));
			}
		}

		public string AddWebFontComboBoxText
		{
			get { return _addWebFontComboBoxText; }
			set
			{
				_addWebFontComboBoxText = value;
				RaiseNotifyPropertyChanged(nameof(AddWebFontComboBoxText));
			}
		}

		public bool IsAddWebFontButtonAvailable
		{
			get { return _isAddWebFontButtonAvailable; }
			private set
			{
				_isAddWebFontButtonAvailable = value;
				RaiseNotifyPropertyChanged(nameof(IsAddWebFontButtonAvailable));
			}
		}

		public string SelectedFontsCountString
		{
			get { return _selectedFontsCountString; }
			set
			{
				_selectedFontsCountString = value;
				RaiseNotifyPropertyChanged(nameof(SelectedFontsCountString));
			}
		}

		public bool IsWebFontCollectionEmpty
		{
			get { return _isWebFontCollectionEmpty; }
			set
			{
				_isWebFontCollectionEmpty = value;
				RaiseNotifyPropertyChanged(nameof(IsWebFontCollectionEmpty));
			}
		}

		public bool CanModifyWebFontDomains
		{
			get { return _canModifyWebFontDomains; }
			set
			{
				_canModifyWebFontDomains = value;
				RaiseNotifyPropertyChanged(nameof(CanModifyWebFontDomains));
			}
		}

		public WebFontsManagerViewModel(Container container, Solrelio.API.Services.IUserService userService, Solrelio.API.Services.IFontService fontService, IRentalService rentalService, IMvvmWindowService windowService)
		{
			_container = container;
			_userService = userService;
			_fontService = fontService;
			_rentalService = rentalService;
			_windowService = windowService;

			WebFontsHelpCommand = new DelegatingCommand(WebFontsHelpCommand_ExecuteAction);
			// Enabled only when at least one font is both active and selected, the same filter the
			// count text and the CSS dialog use.
			GetCssCodeCommand = new DelegatingCommand(GetCssCodeCommand_ExecuteAction, () => WebFontsItemsSource.Count(m => m.IsActive && m.IsSelected) > 0);
			// Both domain commands also need CanModifyWebFontDomains, which is false while a
			// create or delete is running.
			CreateWebFontDomainCommand = new DelegatingCommand(CreateWebFontDomainCommand_ExecuteAction, () => !string.IsNullOrWhiteSpace(NewWebFontDomainName) && CanModifyWebFontDomains);
			DeleteWebFontDomainCommand = new DelegatingCommand<UserWebFontDomainViewModel>(DeleteWebFontDomainCommand_ExecuteAction, (param) => CanModifyWebFontDomains);
			AddWebFontCommand = new DelegatingCommand(AddWebFontCommand_ExecuteAction, () => !string.IsNullOrWhiteSpace(SelectedWebFontId));
			WebFontCheckBoxCommand = new DelegatingCommand<WebFontViewModel>(WebFontCheckBoxCommand_ExecuteAction);
			WebFontRentCommand = new DelegatingCommand<WebFontViewModel>(WebFontRentCommand_ExecuteAction);
			WebFontUpgradeCommand = new DelegatingCommand<WebFontViewModel>(WebFontUpgradeCommand_ExecuteAction);
			WebFontOptionStartAutoUpgradeCommand = new DelegatingCommand<WebFontViewModel>(WebFontOptionStartAutoUpgradeCommand_ExecuteAction);
			WebFontOptionStopAutoUpgradeCommand = new DelegatingCommand<WebFontViewModel>(WebFontOptionStopAutoUpgradeCommand_ExecuteAction);
			WebFontOptionRemoveCommand = new DelegatingCommand<WebFontViewModel>(WebFontOptionRemoveCommand_ExecuteAction);

			// Lets WPF bindings see changes made under the matching lock even when the refresh
			// methods resume off the UI thread after ConfigureAwait(false).
			BindingOperations.EnableCollectionSynchronization(WebFontDomainItemsSource, _webFontDomainItemsSourceLock);
			BindingOperations.EnableCollectionSynchronization(AvailableWebFontsItemsSource, _availableWebFontsItemsSourceLock);
			BindingOperations.EnableCollectionSynchronization(WebFontsItemsSource, _webFontsItemsSourceLock);

			// Render priority, one-second interval; it is not started here but only once
			// activation has finished loading.
			_uiUpdateTimer = new DispatcherTimer(DispatcherPriority.Render) { Interval = new TimeSpan(0, 0, 1) };
			_uiUpdateTimer.Tick += UserInterfaceUpdateTimer_Tick;

			Activated += WebFontsManagerViewModel_Activated;
			Deactivated += WebFontsManagerViewModel_Deactivated;
		}

		private async void WebFontsManagerViewModel_Activated(object sender, EventArgs e)
		{
			// Subscribed before loading and removed in the deactivation handler, so each
			// activation adds exactly one handler and each deactivation removes it.
			_rentalService.UmbrellaItemsCollection.UpdatingChanged += UmbrellaItemsCollection_UpdatingChanged;

			// Both loads run concurrently; the tracker is ended in the finally block so a failed
			// load does not leave the page showing as busy.
			LoadingTracker.BeginProcessing();
			try
			{
				await Task.WhenAll(
					RefreshWebFontDomainsDataSourceAsync(),
					RefreshWebFontsDataSourceAsync()
				).ConfigureAwait(false);
			}
			finally
			{
				LoadingTracker.EndProcessing();
			}

			// Runs only after both lists are filled, so the combo box state and counts reflect the
			// loaded data.
			ResetUserInterface();

			_uiUpdateTimer.Start();
		}

		private void WebFontsManagerViewModel_Deactivated(object sender, EventArgs e)
		{
			_uiUpdateTimer.Stop();

			_rentalService.UmbrellaItemsCollection.UpdatingChanged -= UmbrellaItemsCollection_UpdatingChanged;
		}


		private void ResetUserInterface()
		{
			UpdateUserInterface();

			// Setting the name to null also hides the add-domain button through its setter.
			NewWebFontDomainName = null;
		}

		/// <summary>
		/// Derives the selection text, whether the add-font combo box is enabled, its prompt text,
		/// and the empty-list flag from the current collections; the combo box is enabled exactly
		/// when there is at least one font left to add.
		/// </summary>
		private void UpdateUserInterface()
		{
			ComputeSelectedFontsCount();

			IsAddWebFontComboBoxEnabled = AvailableWebFontsItemsSource.Count > 0;
			AddWebFontComboBoxText = IsAddWebFontComboBoxEnabled ? Translator.Translate("Add Font...") : Translator.Translate("No more web fonts available to add");

			IsWebFontCollectionEmpty = WebFontsItemsSource.Count == 0;
		}


		private void ComputeSelectedFontsCount()
		{
			int count = WebFontsItemsSource.Count(m => m.IsActive && m.IsSelected);
			// Picks the singular or plural message by count; in English, 1 gives "1 font selected"
			// and 0 or 3 give the plural form.
			SelectedFontsCountString = Translator.TranslateNum("{0} font selected", "{0} fonts selected", count);
		}

		private static void WebFontsHelpCommand_ExecuteAction()
		{
			Process.Start(SolrelioUrlBuilder.BuildSolrelioApiUrl("help"));
		}

		/// <summary>
		/// Runs when a single font's checkbox changes. It unchecks select-all without broadcasting,
		/// so the other fonts keep their selection, then recounts; the passed row itself is not
		/// read.
		/// </summary>
		private void WebFontCheckBoxCommand_ExecuteAction(WebFontViewModel webFontViewModel)
		{
			_suppressBroadcastCheckedState = true;
			IsSelectAllChecked = false;
			_suppressBroadcastCheckedState = false;

			ComputeSelectedFontsCount();
		}

		private void UserInterfaceUpdateTimer_Tick(object sender, EventArgs e)
		{
			foreach (WebFontViewModel model in WebFontsItemsSource)
				model.UpdateExpirationCounters();
		}

		/// <summary>
		/// Fires both when a batch starts and when it ends; the IsUpdating check keeps only the
		/// end.
		/// </summary>
		private async void UmbrellaItemsCollection_UpdatingChanged(object sender, EventArgs eventArgs)
		{
			// The rental service changes the umbrella collection in update batches; the fonts are
			// refreshed once, when a batch ends, rather than for every item added in it.
			if (sender is UserUmbrellaItemsCollection collection && !collection.IsUpdating)
			{
				await RefreshWebFontsDataSourceAsync().ConfigureAwait(true);
			}
		}


		/// <summary>
		/// Rebuilds both font lists in three passes. First it gathers every font the user could use
		/// as a webfont; then it lists the current webfonts and drops their ids from that set;
		/// finally it publishes the remainder as addable fonts and fetches display metadata for the
		/// listed webfonts. Example: a rental item for family F with no single font yields fonts f1
		/// and f2, and a trial item for f2 is skipped as a duplicate. If f1 is already a webfont,
		/// the combo box ends up offering only f2.
		/// </summary>
		private async Task RefreshWebFontsDataSourceAsync(bool forceRefreshUmbrellaItems = false, CancellationToken token = default(CancellationToken))
		{
			var items = _rentalService.UmbrellaItemsCollection;

			// Only the add-font path forces this, because a newly created webfont must first
			// appear in the rental service's umbrella collection.
			if (forceRefreshUmbrellaItems)
				await _rentalService.RefreshUmbrellaItemsAsync(cancellationToken: token).ConfigureAwait(false);


			var availableWebFontsMap = new Dictionary<string, Font>();
			// The addable list is emptied up front and refilled only at the end, so during the
			// awaits below the combo box shows no entries.
			lock (_availableWebFontsItemsSourceLock)
			{
				AvailableWebFontsItemsSource.Clear();
			}

			foreach (UserUmbrellaItem item in items)
			{
				if (!item.IsAvailable)
					continue;

				if (!(item.FontFamily?.IsWebfont ?? false))
					continue;

				// An item passes only if it is a rental item with an active rental subscription or
				// a free-trial item with an active trial subscription; a null subscription counts
				// as inactive.
				if (!(item.IsRentalItem && (item.RentalSubscription?.IsActive ?? false)) && !(item.IsFreeTrialItem && (item.TrialSubscription?.IsActive ?? false)))
					continue;


				// An item without a single font stands for the whole family, so the family's full
				// font list is fetched; this costs one awaited API call per such item, made one
				// after another.
				if (item.Font == null)
				{
					string familyId = item.FontFamily.Id;
					GetFontFamilyResponse response = await ApiClient.ApiCall(() => _fontService.GetFontFamily(familyId, "full", token)).ConfigureAwait(false);
					foreach (FontDataObject font in response.FontFamily.Fonts)
					{
						// With duplicate font ids the first one seen is kept.
						if (!availableWebFontsMap.ContainsKey(font.Id))
							availableWebFontsMap[font.Id] = Font.CreateFromDataObject(font);
					}
				}
				else
				{
					Font font = item.Font;
					if (!availableWebFontsMap.ContainsKey(font.Id))
						availableWebFontsMap[font.Id] = font;
				}
			}


			var metaInfoRequest = new ListMetaInfoRequest();

			lock (_webFontsItemsSourceLock)
			{
				WebFontsItemsSource.Clear();

				// Reads the collection's webfont view, which is filtered here only by
				// availability, not by subscription state.
				foreach (UserUmbrellaItem item in items.WebFontUmbrellaItems)
				{
					if (!item.IsAvailable)
						continue;


					var viewModel = WebFontViewModel.CreateFromUmbrellaItem(item);
					WebFontsItemsSource.Add(viewModel);

					// Removing fonts that are already webfonts means the combo box offers only
					// fonts not yet added.
					if (availableWebFontsMap.ContainsKey(viewModel.FontId))
						availableWebFontsMap.Remove(viewModel.FontId);


					// Each row gets the page-level option commands so its own menu triggers the
					// handlers below.
					viewModel.StartAutoUpgradeCommand = WebFontOptionStartAutoUpgradeCommand;
					viewModel.StopAutoUpgradeCommand = WebFontOptionStopAutoUpgradeCommand;
					viewModel.RemoveCommand = WebFontOptionRemoveCommand;

					// Dereferences item.Font, so each available webfont umbrella item is expected
					// to carry a single font; all rows are gathered into one batched metadata
					// request.
					metaInfoRequest.AddRequestItem(MetaInfoIntent.OverviewWebFont, item.FontFamily.Id, item.Font.Id);
				}
			}

			lock (_availableWebFontsItemsSourceLock)
			{
				foreach (Font font in availableWebFontsMap.Values)
				{
					AvailableWebFontsItemsSource.Add(new KeyValuePair<string, string>(font.Id, font.Name));
				}
			}
			availableWebFontsMap.Clear();

			// Derived UI state is updated before the metadata call so counts and the combo box are
			// current without waiting for it.
			UpdateUserInterface();


			// One request for all rows with the "small" output; the continuation resumes on the
			// captured context.
			var metaInfoResponse = await ApiClient.ApiCall(() => _fontService.ListMetaInfo(metaInfoRequest, output: "small", cancellationToken: token)).ConfigureAwait(true);
			foreach (MetaInfoItemDataObject metaInfo in metaInfoResponse.MetaInfo)
			{
				// Matched on both family id and font id; metadata with no matching row is ignored.
				var webFont = WebFontsItemsSource.FirstOrDefault(wf => wf.FontFamilyId == metaInfo.FontFamilyId && wf.FontId == metaInfo.FontId);
				webFont?.UpdateWithMetaInfo(metaInfo);
			}
		}


		/// <summary>
		/// Replaces the domain list with the server's "full" listing, skipping domains that are not
		/// available; clearing and refilling both happen under the list's lock.
		/// </summary>
		private async Task RefreshWebFontDomainsDataSourceAsync(CancellationToken token = default(CancellationToken))
		{
			var response = await ApiClient.ApiCall(() => _userService.ListUserWebFontDomains("full", token)).ConfigureAwait(false);

			lock (_webFontDomainItemsSourceLock)
			{
				WebFontDomainItemsSource.Clear();
				foreach (var domain in response.UserWebFontDomains)
				{
					if (!domain.IsAvailable)
						continue;

					var viewModel = UserWebFontDomainViewModel.CreateFromDataObject(domain);
					WebFontDomainItemsSource.Add(viewModel);
				}
			}
		}

		/// <summary>
		/// Guards against a null name and a running domain change, then disables domain changes
		/// until the outer finally. The inner finally ends the busy indicator before any error
		/// dialog appears; the typed name is cleared only on success, so a failed name stays for
		/// editing.
		/// </summary>
		private async void CreateWebFontDomainCommand_ExecuteAction()
		{
			if (NewWebFontDomainName == null)
				return;

			if (!CanModifyWebFontDomains)
				return;

			CanModifyWebFontDomains = false;

			try
			{
				AddWebFontDomainLoadingTracker.BeginProcessing();

				try
				{
					var createRequest = new UserWebFontDomainRequest(NewWebFontDomainName);
					await ApiClient.ApiCall(() => _userService.CreateUserWebFontDomain(createRequest)).ConfigureAwait(false);

					await RefreshWebFontDomainsDataSourceAsync().ConfigureAwait(false);

					NewWebFontDomainName = null;
				}
				finally
				{
					AddWebFontDomainLoadingTracker.EndProcessing();
				}
			}
			catch (Exception exception)
			{
				var dialog = _container.GetInstance<ErrorDialogViewModel>();
				dialog.ConfigureWithException(exception);
				_windowService.ShowDialog(dialog, this);
			}
			finally
			{
				CanModifyWebFontDomains = true;
			}
		}

		/// <summary>
		/// Marks the row busy during the delete, and the refresh then replaces every row with new
		/// view models. Any failure is shown in an error dialog, and the outer finally always
		/// restores CanModifyWebFontDomains.
		/// </summary>
		private async void DeleteWebFontDomainCommand_ExecuteAction(UserWebFontDomainViewModel viewModel)
		{
			if (!CanModifyWebFontDomains)
				return;

			CanModifyWebFontDomains = false;

			try
			{
				viewModel.IsProcessing = true;

				try
				{
					var deleteRequest = UserWebFontDomainRequest.CreateDeleteWebFontDomainRequest();
					// The domain id comes from the row, and the request body comes from the
					// request type's own factory.
					await ApiClient.ApiCall(() => _userService.DeleteUserWebFontDomain(viewModel.Id, deleteRequest)).ConfigureAwait(false);


					await RefreshWebFontDomainsDataSourceAsync().ConfigureAwait(false);
				}
				finally
				{
					viewModel.IsProcessing = false;
				}
			}
			catch (Exception exception)
			{
				var dialog = _container.GetInstance<ErrorDialogViewModel>();
				dialog.ConfigureWithException(exception);
				_windowService.ShowDialog(dialog, this);
			}
			finally
			{
				CanModifyWebFontDomains = true;
			}
		}

		/// <summary>
		/// Unlike the domain commands it has no in-progress flag; its availability rests only on
		/// SelectedWebFontId. The selection is cleared only after both the create and the forced
		/// refresh succeed.
		/// </summary>
		private async void AddWebFontCommand_ExecuteAction()
		{
			if (SelectedWebFontId == null) 
				return;

			try
			{
				AddWebFontLoadingTracker.BeginProcessing();

				try
				{
					var createRequest = new CreateUserWebFontRequest(SelectedWebFontId, false);
					await ApiClient.ApiCall(() => _userService.CreateUserWebFont(createRequest)).ConfigureAwait(false);

					// Forces the umbrella items to be refetched so the new webfont is part of the
					// rebuilt lists.
					await RefreshWebFontsDataSourceAsync(forceRefreshUmbrellaItems: true).ConfigureAwait(false);

					SelectedWebFontId = null;
				}
				finally
				{
					AddWebFontLoadingTracker.EndProcessing();
				}
			}
			catch (Exception exception)
			{
				var dialog = _container.GetInstance<ErrorDialogViewModel>();
				dialog.ConfigureWithException(exception);
				_windowService.ShowDialog(dialog, this);
			}
		}

		/// <summary>
		/// Collects the ids of fonts that are both active and selected, in list order, and passes
		/// them to a new CSS code dialog.
		/// </summary>
		private void GetCssCodeCommand_ExecuteAction()
		{
			var fontIds = new List<string>();

			foreach (WebFontViewModel webFontViewModel in WebFontsItemsSource)
			{
				if (webFontViewModel.IsActive && webFontViewModel.IsSelected)
					fontIds.Add(webFontViewModel.FontId);
			}

			var dialogViewModel = _container.GetInstance<WebFontCssCodeDialogViewModel>();
			dialogViewModel.ConfigureDialog(fontIds);
			_windowService.ShowDialog(dialogViewModel, this);
		}

		/// <summary>
		/// Sends the upgrade through the rental service's modal flow, supplying the upgrade
		/// delegate and the row as its parameter; the lists refresh only when the service reports
		/// success.
		/// </summary>
		private async void WebFontUpgradeCommand_ExecuteAction(WebFontViewModel webFont)
		{
			var request = new RentalActionRequest(RentalActionTypes.ModalDialog, webFont.FontFamilyId, webFont.FontId)
			{
				MetaIntent = MetaInfoIntent.ModalWebfontUpgrade,
				FontName = webFont.FontName,
				StylesCount = 1,
				ActionDelegateAsync = WebFontUpgrade_ActionDelegateAsync,
				ActionDelegateParameter = webFont
			};

			bool success = await _rentalService.HandleRentalActionRequestAsync(request).ConfigureAwait(true);
			if (success)
				await RefreshWebFontsDataSourceAsync().ConfigureAwait(true);
		}

		/// <summary>
		/// Ignores the family and font ids it is passed and uses the row's own ids; returns false
		/// if the parameter is not a webfont row, and treats a missing auto-upgrade choice as
		/// false.
		/// </summary>
		private async Task<bool> WebFontUpgrade_ActionDelegateAsync(MetaInfoIntent intent, string familyId, string fontId, bool? isTrial, bool? isAutoRenew, bool? isAutoUpgrade, string[] sharingEmails, object parameter, CancellationToken token)
		{
			if (!(parameter is WebFontViewModel webFont))
				return false;

			return await _rentalService.UpgradeWebFontSubscriptionAsync(webFont.UmbrellaItemId, webFont.FontFamilyId, webFont.FontId, isAutoUpgrade ?? false, token).ConfigureAwait(true);
		}

		/// <summary>
		/// Same modal flow as the upgrade but with the rent intent and no action delegate.
		/// </summary>
		private async void WebFontRentCommand_ExecuteAction(WebFontViewModel webFont)
		{
			var request = new RentalActionRequest(RentalActionTypes.ModalDialog, webFont.FontFamilyId, webFont.FontId)
			{
				MetaIntent = MetaInfoIntent.ModalWebfont,
				FontName = webFont.FontName,
				StylesCount = 1,
			};

			bool success = await _rentalService.HandleRentalActionRequestAsync(request).ConfigureAwait(true);
			if (success)
				await RefreshWebFontsDataSourceAsync().ConfigureAwait(true);
		}

		/// <summary>
		/// Turns auto-upgrade on through the modal flow; the lists refresh only on success.
		/// </summary>
		private async void WebFontOptionStartAutoUpgradeCommand_ExecuteAction(WebFontViewModel webFont)
		{
			var request = new RentalActionRequest(RentalActionTypes.ModalDialog, webFont.FontFamilyId, webFont.FontId)
			{
				MetaIntent = MetaInfoIntent.ModalWebfontStartAutoUpgrade,
				FontName = webFont.FontName,
				StylesCount = 1,
				ActionDelegateAsync = WebFontOptionStartAutoUpgrade_ActionDelegateAsync,
				ActionDelegateParameter = webFont
			};

			bool success = await _rentalService.HandleRentalActionRequestAsync(request).ConfigureAwait(true);
			if (success)
				await RefreshWebFontsDataSourceAsync().ConfigureAwait(true);
		}

		/// <summary>
		/// Uses the row's ids and always passes true, whatever choice the dialog reports.
		/// </summary>
		private async Task<bool> WebFontOptionStartAutoUpgrade_ActionDelegateAsync(MetaInfoIntent intent, string familyId, string fontId, bool? isTrial, bool? isAutoRenew, bool? isAutoUpgrade, string[] sharingEmails, object parameter, CancellationToken token)
		{
			if (!(parameter is WebFontViewModel webFont))
				return false;

			return await _rentalService.SetWebFontAutoUpgradeAsync(webFont.UmbrellaItemId, webFont.FontFamilyId, webFont.FontId, true, token).ConfigureAwait(true);
		}

		/// <summary>
		/// Turns auto-upgrade off through the modal flow; the lists refresh only on success.
		/// </summary>
		private async void WebFontOptionStopAutoUpgradeCommand_ExecuteAction(WebFontViewModel webFont)
		{
			var request = new RentalActionRequest(RentalActionTypes.ModalDialog, webFont.FontFamilyId, webFont.FontId)
			{
				MetaIntent = MetaInfoIntent.ModalWebfontStopAutoUpgrade,
				FontName = webFont.FontName,
				StylesCount = 1,
				ActionDelegateAsync = WebFontOptionStopAutoUpgrade_ActionDelegateAsync,
				ActionDelegateParameter = webFont
			};

			bool success = await _rentalService.HandleRentalActionRequestAsync(request).ConfigureAwait(true);
			if (success)
				await RefreshWebFontsDataSourceAsync().ConfigureAwait(true);
		}

		/// <summary>
		/// Mirror of the start delegate, always passing false.
		/// </summary>
		private async Task<bool> WebFontOptionStopAutoUpgrade_ActionDelegateAsync(MetaInfoIntent intent, string familyId, string fontId, bool? isTrial, bool? isAutoRenew, bool? isAutoUpgrade, string[] sharingEmails, object parameter, CancellationToken token)
		{
			if (!(parameter is WebFontViewModel webFont))
				return false;

			return await _rentalService.SetWebFontAutoUpgradeAsync(webFont.UmbrellaItemId, webFont.FontFamilyId, webFont.FontId, false, token).ConfigureAwait(true);
		}

		/// <summary>
		/// Removes without a confirmation dialog; the row shows as busy through both the remove and
		/// the refresh, and the finally resets the flag on that row even if either call fails.
		/// </summary>
		private async void WebFontOptionRemoveCommand_ExecuteAction(WebFontViewModel webFont)
		{
			webFont.IsCommandProcessing = true;

			try
			{
				await _rentalService.PerformWebFontRemoveAsync(webFont.UmbrellaItemId, webFont.FontFamilyId, webFont.FontId).ConfigureAwait(true);
				await RefreshWebFontsDataSourceAsync().ConfigureAwait(true);
			}
			finally
			{
				webFont.IsCommandProcessing = false;
			}
		}
	}
}
