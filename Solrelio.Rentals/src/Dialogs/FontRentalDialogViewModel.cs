/*
 * Drives a confirmation dialog for font rental actions: renting, starting a trial, adding or
 * removing sharing recipients, and webfont changes. A caller must first run
 * PopulateWithRentalRequest, which stores the intent, font ids, current recipients and action
 * delegate and picks the view sections; activating before that throws. On activation and after
 * each change to ShareEmails, RefreshMetaInfoForDialogAsync fetches display texts and notes from
 * the font service, sharing one CancellationTokenSource with Deactivated so only the newest fetch
 * completes. Confirming builds per-intent arguments for the action delegate and closes the window
 * with Ok only on success. Both the confirm path and the refresh path report progress through
 * RentalDialogTaskTracker.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using Belvodex.Commons.Collections;
using Belvodex.Commons.Data;
using Belvodex.Commons.Exceptions;
using Belvodex.Gettext.Utilities;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Wpf;
using Solrelio.API;
using Solrelio.API.Common;
using Solrelio.API.Common.DataObjects.Fonts;
using Solrelio.API.Exceptions;
using Solrelio.API.Services;
using FontService = Solrelio.API.Services.FontService;
using Solrelio.SharedResources;
using Solrelio.UI.Common.Services;
using Refit;

#endregion
namespace Solrelio.Rentals.Dialogs
{
    [WpfView(typeof(FontRentalDialog))]
    public class FontRentalDialogViewModel : MvvmViewModelBase, IMvvmDialogViewModel
    {
        #region Fields

        /// <summary>
        /// Guards NotesDataSource; the same object is registered with WPF in the constructor and
        /// taken when the refresh replaces the items.
        /// </summary>
        private readonly object _notesDataSourceLock = new object();

        /// <summary>
        /// One validator instance is reused for every trimmed entry in GetValidEmailAddresses.
        /// </summary>
        private readonly EmailAddressAttribute _emailAddressValidator = new EmailAddressAttribute();

        private MetaInfoIntent _intent;

        private RentalDialogSections _availableSections;

        private string _fontFamilyId;

        private string _fontId;

        private string _fontName;

        private int _stylesCount;

        private string _licenseInformation;

        private string _availablePageViews;

        private string _actionTitle;

        private bool _isAutoRenew;

        private bool _isAutoUpgrade;

        private string _modalContentText;

        private bool _isSharedRental;

        private string _shareEmailsText;

        /// <summary>
        /// Can keep parsed addresses while sharing is off, because the ShareEmails getter hides
        /// them rather than the setter clearing them.
        /// </summary>
        private string[] _shareEmails;

        /// <summary>
        /// Replaced on each refresh; the next refresh or Deactivated cancels it, so it always
        /// belongs to the newest fetch.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        private readonly IMvvmWindowService _windowService;

        private readonly IRentalService _rentalService;

        private readonly IFontService _fontService;

        private readonly IUIService _uiService;

        #endregion

        #region Public Properties

        /// <summary>
        /// Set to Ok after a successful action, and to Cancel on the cancel command, on
        /// cancellation or on a lost connection during refresh.
        /// </summary>
        public MvvmDialogResult DialogResult { get; private set; }

        /// <summary>
        /// Called by the confirm command with the argument set chosen for the intent;
        /// PopulateWithRentalRequest supplies a default when the request has none.
        /// </summary>
        public RentalActionDelegateAsync ActionDelegateAsync { get; set; }

        public object ActionDelegateParameter { get; set; }

        public MetaInfoIntent Intent
        {
            get { return _intent; }

            set
            {
                _intent = value;

                RaiseNotifyPropertyChanged("Intent");
            }
        }

        public RentalDialogSections AvailableSections
        {
            get { return _availableSections; }

            set
            {
                _availableSections = value;

                RaiseNotifyPropertyChanged("AvailableSections");
            }
        }

        public string FontFamilyId
        {
            get { return _fontFamilyId; }

            set
            {
                _fontFamilyId = value;

                RaiseNotifyPropertyChanged("FontFamilyId");
            }
        }

        public string FontId
        {
            get { return _fontId; }

            set
            {
                _fontId = value;

                RaiseNotifyPropertyChanged("FontId");
            }
        }

        public string FontName
        {
            get { return _fontName; }

            set
            {
                _fontName = value;

                RaiseNotifyPropertyChanged("FontName");
            }
        }

        public int StylesCount
        {
            get { return _stylesCount; }

            set
            {
                _stylesCount = value;

                RaiseNotifyPropertyChanged("StylesCount");

                RaiseNotifyPropertyChanged("StylesCountText");
            }
        }

        /// <summary>
        /// Computed from StylesCount, which is why the StylesCount setter also raises the
        /// notification for this property; a count of 1 selects the singular pattern and 3 the
        /// plural.
        /// </summary>
        public string StylesCountText => Translator.TranslateNum("{0} Style", "{0} Styles", StylesCount);

        public string LicenseInformation
        {
            get { return _licenseInformation; }

            set
            {
                _licenseInformation = value;

                RaiseNotifyPropertyChanged("LicenseInformation");
            }
        }

        public string AvailablePageViews
        {
            get { return _availablePageViews; }

            set
            {
                _availablePageViews = value;

                RaiseNotifyPropertyChanged("AvailablePageViews");
            }
        }

        public string ActionTitle
        {
            get { return _actionTitle; }

            set
            {
                _actionTitle = value;

                RaiseNotifyPropertyChanged("ActionTitle");
            }
        }

        /// <summary>
        /// The collection instance is never replaced, so bindings keep it; only its items are
        /// swapped under _notesDataSourceLock.
        /// </summary>
        public ObservableCollection<string> NotesDataSource { get; } = new ObservableCollection<string>();

        public bool IsAutoRenew
        {
            get { return _isAutoRenew; }

            set
            {
                _isAutoRenew = value;

                RaiseNotifyPropertyChanged("IsAutoRenew");
            }
        }

        public bool IsAutoUpgrade
        {
            get { return _isAutoUpgrade; }

            set
            {
                _isAutoUpgrade = value;

                RaiseNotifyPropertyChanged("IsAutoUpgrade");
            }
        }

        /// <summary>
        /// Shared by the confirm command and the refresh; each path calls BeginProcessing and calls
        /// SetCompleted in its finally block.
        /// </summary>
        public ObservableProgressTracker RentalDialogTaskTracker { get; } = new ObservableProgressTracker(true);

        public string ModalContentText
        {
            get { return _modalContentText; }

            set
            {
                _modalContentText = value;

                RaiseNotifyPropertyChanged("ModalContentText");
            }
        }

        public bool IsSharedRental
        {
            get { return _isSharedRental; }
            set
            {
                // The equality guard stops a repeated assignment from re-parsing and from raising
                // a notification that would start a server refresh.
                if (Equals(_isSharedRental, value))
                {
                    return;
                }

                _isSharedRental = value;

                RaiseNotifyPropertyChanged("IsSharedRental");

                // Turning sharing off clears the addresses. Turning it on re-parses the current
                // text so that earlier input is not lost.
                if (!value)
                {
                    ShareEmails = null;
                    return;
                }

                ShareEmails = !string.IsNullOrWhiteSpace(ShareEmailsText) ? GetValidEmailAddresses(ShareEmailsText) : null;
            }
        }

        public string ShareEmailsText
        {
            get { return _shareEmailsText; }
            set
            {
                // Repeated assignment of the same text is ignored, so bindings that write back
                // unchanged text do not re-parse.
                if (Equals(_shareEmailsText, value))
                {
                    return;
                }

                _shareEmailsText = value;

                RaiseNotifyPropertyChanged("ShareEmailsText");

                ShareEmails = !string.IsNullOrWhiteSpace(value) ? GetValidEmailAddresses(value) : null;
            }
        }

        /// <summary>
        /// Returns null whenever the rental is not shared, even if addresses are stored. The setter
        /// skips notification when the new array has the same sequence, which avoids a redundant
        /// server refresh.
        /// </summary>
        public string[] ShareEmails
        {
            get
            {
                if (!IsSharedRental)
                {
                    return null;
                }
                
                return _shareEmails;
            }
            set
            {
                // Null is compared by reference and arrays by order, so ["a","b"] replaced by
                // ["b","a"] still raises the notification and starts a refresh.
                if (value == null)
                {
                    if (_shareEmails == null)
                    {
                        return;
                    }
                }
                else if (_shareEmails != null && _shareEmails.SequenceEqual(value))
                {
                    return;
                }

                _shareEmails = value;

                RaiseNotifyPropertyChanged("ShareEmails");
            }
        }

        /// <summary>
        /// Recipients already on the rental, taken from the request; used only as the base list
        /// that GetMergedApiShareEmailsForIntent adds to or removes from.
        /// </summary>
        private string[] CurrentShareEmails { get; set; }

        #region Commands

        /// <summary>
        /// A new command instance is created on each read of the property.
        /// </summary>
        public ICommand ConfirmDialogCommand => new DelegatingCommand(ConfirmDialogCommand_ExecuteAction);

        public ICommand CancelDialogCommand => new DelegatingCommand(CancelDialogCommand_ExecuteAction);

        public ICommand HelpCommand => new DelegatingCommand(HelpCommand_ExecuteAction);

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// The services are stored for later use; the handlers wired below tie activation,
        /// deactivation and ShareEmails changes to server refreshes.
        /// </summary>
        public FontRentalDialogViewModel(IMvvmWindowService windowService, IUIService uiService,
            IRentalService rentalService, IFontService fontService)
        {
            _windowService = windowService;
            _uiService = uiService;
            _rentalService = rentalService;
            _fontService = fontService;

            Activated += FontRentalDialogViewModel_Activated;
            Deactivated += FontRentalDialogViewModel_Deactivated;

            // Lets WPF bindings read NotesDataSource while a background continuation replaces its
            // items under this lock.
            BindingOperations.EnableCollectionSynchronization(NotesDataSource, _notesDataSourceLock);
            PropertyChanged += FontRentalDialogViewModel_PropertyChanged;
        }

        /// <summary>
        /// Changing ShareEmails re-fetches the license details so the server text reflects the
        /// recipients being shared with. The handler is async void, so any exception here is not
        /// observed by a caller.
        /// </summary>
        private async void FontRentalDialogViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ShareEmails changes on this view model start a refresh; every other property
            // change is ignored.
            if (!(sender is FontRentalDialogViewModel) || e.PropertyName != "ShareEmails")
            {
                return;
            }

            // Uses the default delay, so a burst of ShareEmails changes produces one request.
            await RefreshMetaInfoForDialogAsync();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Must run before the dialog activates, because the Activated handler throws when Intent
        /// is None or FontFamilyId is null.
        /// </summary>
        public void PopulateWithRentalRequest(RentalActionRequest rentalActionRequest)
        {
            if (rentalActionRequest == null)
            {
                throw new ArgumentNullException(nameof(rentalActionRequest));
            }

            IsAutoRenew = rentalActionRequest.IsAutoRenew;

            // A missing intent becomes None, which the switch below has no case for, so it reaches
            // the ArgumentOutOfRangeException.
            Intent = rentalActionRequest.MetaIntent ?? MetaInfoIntent.None;

            FontFamilyId = rentalActionRequest.FontFamilyId;

            FontId = rentalActionRequest.FontId;

            FontName = rentalActionRequest.FontName;

            StylesCount = rentalActionRequest.StylesCount;

            // Stored before the switch so any refresh started by the sharing setters below sees
            // the full request state.
            CurrentShareEmails = rentalActionRequest.ShareEmails;

            // Without a caller-supplied action, the rental service is used directly; auto-upgrade
            // and the parameter are not passed to it.
            ActionDelegateAsync = rentalActionRequest.ActionDelegateAsync ?? DefaultActionDelegateAsync;

            ActionDelegateParameter = rentalActionRequest.ActionDelegateParameter;

            // AvailableSections decides which parts of the view are shown for each intent; an
            // unknown intent throws.
            switch (Intent)
            {
                case MetaInfoIntent.ModalRental:
                {
                    AvailableSections = RentalDialogSections.ContentSection
                                        | RentalDialogSections.ShareThisRental
                                        | RentalDialogSections.AutoRenewSwitch
                                        | RentalDialogSections.ShareWithBox;
                    break;
                }
                case MetaInfoIntent.ModalAddSharing:
                {
                    // Turning sharing on re-parses any existing text; if that changes ShareEmails,
                    // the PropertyChanged handler starts a delayed refresh, which a later refresh
                    // cancels through the shared token source.
                    IsSharedRental = true;
                    AvailableSections = RentalDialogSections.ContentSection
                                        | RentalDialogSections.ShareWithBox;
                    break;
                }
                case MetaInfoIntent.ModalRemoveSharing:
                {
                    IsSharedRental = true;
                    // The address to remove is placed straight into ShareEmails, bypassing the
                    // text parsing. IsSharedRental must be set first, or the getter would return
                    // null.
                    ShareEmails = new[] { rentalActionRequest.RemovedEmail };
                    AvailableSections = RentalDialogSections.ContentSection
                                        | RentalDialogSections.ShareEmailsList;
                    break;
                }
                case MetaInfoIntent.ModalTrial:
                {
                    // No optional section is shown for a trial.
                    AvailableSections = RentalDialogSections.None;
                    break;
                }
                case MetaInfoIntent.ModalWebfontStartAutoUpgrade:
                case MetaInfoIntent.ModalWebfontStopAutoUpgrade:
                {
                    AvailableSections = RentalDialogSections.ContentSection
                                        | RentalDialogSections.ModalContentText
                                        | RentalDialogSections.AutoUpgradeSwitch;
                    break;
                }
                case MetaInfoIntent.ModalWebfont:
                case MetaInfoIntent.ModalWebfontUpgrade:
                {
                    AvailableSections = RentalDialogSections.ContentSection
                                        | RentalDialogSections.ModalContentText;
                    break;
                }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Matches the RentalActionDelegateAsync signature so it can be assigned as the fallback;
        /// isAutoUpgrade and parameter are accepted but not forwarded.
        /// </summary>
        private async Task<bool> DefaultActionDelegateAsync(MetaInfoIntent intent, string fontFamilyId, string fontId,
            bool? isTrial, bool? isAutoRenew, bool? isAutoUpgrade, string[] shareEmails, object parameter,
            CancellationToken token = new CancellationToken())
        {
            return await _rentalService
                .PerformRentalActionAsync(fontFamilyId, fontId, isTrial, isAutoRenew, shareEmails, token)
                .ConfigureAwait(true);
        }

        private async void FontRentalDialogViewModel_Activated(object sender, EventArgs e)
        {
            // Activation needs an intent and a family id; both are set by
            // PopulateWithRentalRequest.
            if (_intent == MetaInfoIntent.None || _fontFamilyId == null)
            {
                throw new ArgumentNullException();
            }

            // The first load passes a delay of 0 so details appear at once. Activating without an
            // intent or a family id throws from an async void handler.
            await RefreshMetaInfoForDialogAsync(0).ConfigureAwait(false);
        }

        private void FontRentalDialogViewModel_Deactivated(object sender, EventArgs e)
        {
            // Deactivation cancels any in-flight refresh so no late result updates a closed
            // dialog.
            _cancellationTokenSource?.Cancel();
        }

        private void HelpCommand_ExecuteAction()
        {
            // The help page address comes from SolrelioUrlBuilder and is handed to Process.Start
            // to open.
            Process.Start(SolrelioUrlBuilder.BuildHelpUrl("rental"));
        }

        private async void ConfirmDialogCommand_ExecuteAction()
        {
            try
            {
                // Processing starts before the null check so the finally block's SetCompleted
                // always has a matching BeginProcessing.
                RentalDialogTaskTracker.BeginProcessing();

                if (ActionDelegateAsync == null)
                {
                    throw new ArgumentNullException(nameof(ActionDelegateAsync));
                }

                Task<bool> actionTask;

                // Each intent sends only the values it changes: a rental sends isTrial false,
                // IsAutoRenew and the merged recipients; a trial sends isTrial true and no
                // recipients; the auto-upgrade intents send IsAutoUpgrade; the plain webfont
                // intents send only the ids.
                switch (Intent)
                {
                    case MetaInfoIntent.ModalRental:
                        actionTask = ActionDelegateAsync(Intent, FontFamilyId, FontId, false, IsAutoRenew, null,
                            GetMergedApiShareEmailsForIntent(), ActionDelegateParameter);
                        break;
                    case MetaInfoIntent.ModalAddSharing:
                        actionTask = ActionDelegateAsync(Intent, FontFamilyId, FontId, null, null, null,
                            GetMergedApiShareEmailsForIntent(), ActionDelegateParameter);
                        break;
                    case MetaInfoIntent.ModalRemoveSharing:
                        actionTask = ActionDelegateAsync(Intent, FontFamilyId, FontId, null, null, null,
                            GetMergedApiShareEmailsForIntent(), ActionDelegateParameter);
                        break;
                    case MetaInfoIntent.ModalTrial:
                        actionTask = ActionDelegateAsync(Intent, FontFamilyId, FontId, true, null, null, null,
                            ActionDelegateParameter);
                        break;
                    case MetaInfoIntent.ModalWebfontStartAutoUpgrade:
                    case MetaInfoIntent.ModalWebfontStopAutoUpgrade:
                        actionTask = ActionDelegateAsync(Intent, FontFamilyId, FontId, null, null, IsAutoUpgrade, null,
                            ActionDelegateParameter);
                        break;
                    case MetaInfoIntent.ModalWebfont:
                    case MetaInfoIntent.ModalWebfontUpgrade:
                        actionTask = ActionDelegateAsync(Intent, FontFamilyId, FontId, null, null, null, null,
                            ActionDelegateParameter);
                        break;
                    default:
                        // Reached only for an intent with no case here, such as None.
                        throw new ArgumentOutOfRangeException(nameof(Intent));
                }

                // The window closes only when the action reports success. A false result leaves
                // the dialog open for another attempt.
                if (await actionTask.ConfigureAwait(true))
                {
                    DialogResult = MvvmDialogResult.Ok;

                    _windowService.CloseWindow(this);
                }
            }
            catch (ApiClientException)
            {
                // A client-side connection failure shows the not-connected message and leaves the
                // dialog open.
                _uiService.ShowErrorDialog(SolrelioMessages.ErrorNotConnectedMessage,
                    SolrelioMessages.ErrorNotConnectedTitle, this);
            }
            catch (ApiException apiException)
            {
                // An ApiException from the Refit call shows an error dialog built from the
                // exception itself.
                _uiService.ShowErrorDialog(apiException, this);
            }
            catch (OperationCanceledException)
            {
                // An OperationCanceledException from the action closes the dialog as cancelled
                // instead of showing an error.
                DialogResult = MvvmDialogResult.Cancel;

                _windowService.CloseWindow(this);
            }
            catch (Exception ex)
            {
                // Only exceptions marked as presentable show their own message; everything else
                // gets a generic rental error.
                if (ex is IUserPresentableException)
                {
                    _uiService.ShowErrorDialog(ex, this);
                }
                else
                {
                    _uiService.ShowErrorDialog(SolrelioMessages.UnknownRentalErrorMessage,
                        SolrelioMessages.UnknownRentalErrorTitle, this);
                }
            }
            finally
            {
                // Runs on every path, including a false result and each handled exception, so the
                // tracker never stays busy.
                RentalDialogTaskTracker.SetCompleted(true);
            }
        }

        private void CancelDialogCommand_ExecuteAction()
        {
            // Cancel closes without calling the action delegate.
            DialogResult = MvvmDialogResult.Cancel;

            _windowService.CloseWindow(this);
        }

        /// <summary>
        /// For sharing and removing, the server expects the full resulting recipient list, not only
        /// the change. For example, a current list of a and b with c added sends a, b and c;
        /// removing b sends a only. Other intents, or a null current list, send ShareEmails as it
        /// stands.
        /// </summary>
        private string[] GetMergedApiShareEmailsForIntent()
        {
            // For example, a rental intent, or a merge intent with no known current list, returns
            // ShareEmails unchanged, which is null when the rental is not shared.
            if (CurrentShareEmails == null
                || Intent != MetaInfoIntent.ModalAddSharing && Intent != MetaInfoIntent.ModalRemoveSharing)
            {
                return ShareEmails;
            }

            // The set drops duplicates from the current list, and the returned array follows the
            // set's enumeration order, not necessarily the request's order.
            var mergedEmails = new System.Collections.Generic.HashSet<string>(CurrentShareEmails);

            switch (Intent)
            {
                case MetaInfoIntent.ModalRemoveSharing:
                    // For the two merge intents, ShareEmails is normally non-null because
                    // IsSharedRental is set to true; it is null only when no valid address was
                    // entered.
                    foreach (var email in ShareEmails)
                    {
                        if (mergedEmails.Contains(email))
                        {
                            mergedEmails.Remove(email);
                        }
                    }

                    break;
                case MetaInfoIntent.ModalAddSharing:
                    // A null ShareEmails counts as no additions, so the current list is sent as it
                    // stands.
                    foreach (var email in ShareEmails ?? Array.Empty<string>())
                    {
                        if (!mergedEmails.Contains(email))
                        {
                            mergedEmails.Add(email);
                        }
                    }

                    break;
            }

            // With current a and b and removal of b, the set holds only a and the call returns
            // ["a"].
            return mergedEmails.ToArray();
        }

        /// <summary>
        /// Every call cancels the previous one; with the default 500 ms delay, an edit made 200 ms
        /// after the last one cancels that wait, and only the later call reaches the server.
        /// </summary>
        private async Task RefreshMetaInfoForDialogAsync(int delayMillis = 500)
        {
            try
            {
                MetaInfoItemDataObject metaInfoForFont;

                try
                {
                    // Cancelling the previous source aborts any pending delay or request, so rapid
                    // edits to the e-mail text collapse into one request after the last change
                    // settles.
                    _cancellationTokenSource?.Cancel();

                    _cancellationTokenSource = new CancellationTokenSource();

                    if (delayMillis > 0)
                    {
                        try
                        {
                            // The 500 ms default debounces typing; a cancellation during the delay
                            // returns before BeginProcessing, and the finally still calls
                            // SetCompleted.
                            await Task.Delay(delayMillis, _cancellationTokenSource.Token).ConfigureAwait(true);
                        }
                        catch (OperationCanceledException)
                        {
                            return;
                        }
                    }

                    RentalDialogTaskTracker.BeginProcessing();

                    // The request carries the current ShareEmails, which is null when sharing is
                    // off, so the server texts describe the recipients in effect.
                    var metaInfoRequest = new FontService.ListMetaInfoRequest();

                    metaInfoRequest.AddRequestItem(Intent, FontFamilyId, FontId, ShareEmails);

                    // ConfigureAwait(false) means the property updates and ReplaceItems below can
                    // run off the UI thread. NotesDataSource is registered for cross-thread
                    // collection synchronization in the constructor for this reason.
                    metaInfoForFont = (await ApiClient
                        .ApiCall(() => _fontService.ListMetaInfo(metaInfoRequest, "small",
                            _cancellationTokenSource.Token), false).ConfigureAwait(false))
                        .Items.FirstOrDefault();

                    // When no item comes back, the texts and notes keep the values from the
                    // previous refresh.
                    if (metaInfoForFont != null)
                    {
                        LicenseInformation = metaInfoForFont.ActionSubtitle;

                        AvailablePageViews = metaInfoForFont.Subtitle;

                        ActionTitle = metaInfoForFont.ActionTitle;

                        ModalContentText = metaInfoForFont.ModalContentText;

                        lock (_notesDataSourceLock)
                        {
                            CollectionExtensions.ReplaceItems(NotesDataSource, metaInfoForFont.Notes);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (ApiClientException)
                {
                    // The dialog is shown and the window closed through ViewInvoke because this
                    // code may be running on a pool thread after the await above.
                    ViewInvoke(() =>
                    {
                        _uiService.ShowErrorDialog(SolrelioMessages.ErrorNotConnectedMessage,
                            SolrelioMessages.ErrorNotConnectedTitle, this);

                        DialogResult = MvvmDialogResult.Cancel;

                        _windowService.CloseWindow(this);
                    });
                }
            }
            finally
            {
                RentalDialogTaskTracker.SetCompleted(true);
            }
        }

        /// <summary>
        /// Accepts addresses separated by commas or newlines, trims each one and silently drops
        /// invalid entries. Returns null rather than an empty array when none are valid.
        /// </summary>
        private string[] GetValidEmailAddresses(string emailsText)
        {
            var validEmails = emailsText.Split(',', '\n').Select(shareEmail => shareEmail.Trim())
                .Where(shareEmail => _emailAddressValidator.IsValid(shareEmail)).ToArray();

            return validEmails.Length != 0 ? validEmails : null;
        }

        #endregion

        #region Delegate Methods

        /// <summary>
        /// The parameter order is shared by DefaultActionDelegateAsync and every call in the
        /// confirm command; nulls in the nullable arguments mark values the intent does not set.
        /// </summary>
        public delegate Task<bool> RentalActionDelegateAsync(MetaInfoIntent intent, string fontFamilyId, string fontId,
            bool? isTrial, bool? isAutoRenew, bool? isAutoUpgrade, string[] sharingEmails, object parameter,
            CancellationToken token = new CancellationToken());

        #endregion
    }
}
