using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Belvodex.Commons.Extensions;
using Belvodex.Gettext.Utilities;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Messages;
using Solrelio.API;
using Solrelio.API.Common;
using Solrelio.API.Common.DataObjects.Fonts;
using Solrelio.API.Services;
using Solrelio.Rentals;
using Solrelio.Rentals.Dialogs;
using Solrelio.UI.Common;
using Solrelio.UI.Common.ViewModels;

namespace Solrelio.UI.Pages.Support
{
	/// <summary>
	/// Helper class which handles display of selected font rental popover and access to rental actions.
	/// </summary>
	public sealed class RentalOptionsPopoverHandler: INotifyPropertyChanged
	{
		/// <summary>
		/// Set each time the popover is opened, from the clicked subscription's own popover view
		/// model.
		/// </summary>
		private RentalOptionsPopoverViewModel _popoverViewModel;

		private readonly MessageAwareViewModelBase _parentViewModel;
		private readonly IRentalService _rentalService;
		private readonly IFontService _fontService;

		/// <summary>
		/// The parent view model routes control messages to the page and posts page navigation
		/// messages.
		/// </summary>
		public RentalOptionsPopoverHandler(MessageAwareViewModelBase parentViewModel, IRentalService rentalService, IFontService fontService)
		{
			_parentViewModel = parentViewModel;
			_rentalService = rentalService;
			_fontService = fontService;
		}

		/// <summary>
		/// Gets or sets the view model to use for the rental options popover.
		/// </summary>
		public RentalOptionsPopoverViewModel PopoverViewModel
		{
			get { return _popoverViewModel; }
			set
			{
				if(Equals(_popoverViewModel, value))
				{
					return;
				}

				_popoverViewModel = value;
				RaiseNotifyPropertyChanged();
			}
		}

		/// <summary>
		/// Gets the command which should be used to display rental options popover for the font.
		/// </summary>
		public ICommand ShowPopoverCommand
		{
			// Each get returns a new command instance, so bindings should read it once rather than
			// compare instances.
			get { return new DelegatingCommand<FrameworkElement>(ShowPopoverCommand_ExecuteAction); }
		}

		/// <summary>
		/// Gets the command which should be used to view order for the subscription.
		/// </summary>
		public ICommand ViewOrderCommand
		{
			get { return new DelegatingCommand<string>(ViewOrderCommand_ExecuteAction); }
		}

		/// <summary>
		/// Gets the command which should be used to add new users access to subscription.
		/// </summary>
		public ICommand AddShareUsersCommand
		{
			get { return new DelegatingCommand<SubscriptionViewModel>(AddShareUsersCommand_ExecuteAction); }
		}

		/// <summary>
		/// Gets the command which should be used to remove user access to subscription.
		/// </summary>
		public ICommand RemoveShareUserCommand
		{
			get { return new DelegatingCommand<SubscriptionSharingViewModel>(RemoveShareUserCommand_ExecuteAction); }
		}

		/// <summary>
		/// Gets the command which should be used to change rental renewal upgrade options.
		/// </summary>
		public ICommand UpgradeRentalCommand
		{
			get { return new DelegatingCommand<SubscriptionViewModel>(UpgradeRentalCommand_ExecuteAction); }
		}

		/// <summary>
		/// Gets the command which should be used to change rental auto renew option.
		/// </summary>
		public ICommand AutoRenewCommand
		{
			get { return new DelegatingCommand<SubscriptionViewModel>(AutoRenewCommand_ExecuteAction); }
		}

		/// <summary>
		/// The target element's Tag must hold a SubscriptionViewModel; any other Tag, or none,
		/// leaves the popover closed.
		/// </summary>
		private async void ShowPopoverCommand_ExecuteAction(FrameworkElement targetElement)
		{
			var subscription = targetElement.Tag as SubscriptionViewModel;
			if(subscription == null)
			{
				return;
			}

			// Assigned before the open message so the popover binds to this subscription when it
			// is shown.
			PopoverViewModel = subscription.RentalOptionsPopover;

			// FontDetailPage handles this message by opening its popover at the target element.
			_parentViewModel.SendControlMessage("rentalOptions.open", targetElement, true);
			// Metadata loads after the popover is already visible. ConfigureAwait(true) resumes on
			// the UI thread, which bound view model updates need.
			await PopoverViewModel.UpdateMetaInformationAsync(_fontService).ConfigureAwait(true);
		}

		private void ViewOrderCommand_ExecuteAction(string userSubscriptionId)
		{
			// The reports page URL is built from the user subscription id passed as the command
			// parameter.
			var reportsPageUrl = SolrelioUrlBuilder.BuildAccountReportsUrl(userSubscriptionId);
			var message = _parentViewModel.CreateShowContentPageMessage(ContentPages.WebView, new WebViewPageConfiguration(reportsPageUrl, Translator.@_("Reports")));
			_parentViewModel.PostViewModelMessage(message);
		}

		private async void AddShareUsersCommand_ExecuteAction(SubscriptionViewModel subscription)
		{
			// Shared emails are sent with the request so the dialog can show the current sharing
			// list; a null Sharings list sends null.
			var request = new RentalActionRequest(RentalActionTypes.ModalDialog, subscription.FontFamilyId, subscription.FontId)
			{
				FontName = subscription.FontName ?? subscription.FontFamilyName,
				StylesCount = subscription.StylesCount,
				ShareEmails = subscription.Sharings?.Select(i => i.Email).ToArray(),
				MetaIntent = MetaInfoIntent.ModalAddSharing,
				ActionDelegateAsync = CreateActionDelegateForUmbrellaItem(subscription.UmbrellaItemId)
			};

			await _rentalService.HandleRentalActionRequestAsync(request).ConfigureAwait(true);
		}

		private async void RemoveShareUserCommand_ExecuteAction(SubscriptionSharingViewModel sharing)
		{
			if(sharing.Subscription == null)
			{
				return;
			}

			var subscription = sharing.Subscription;
			// The removed email goes in RemovedEmail; ShareEmails still lists every current
			// sharing.
			var request = new RentalActionRequest(RentalActionTypes.ModalDialog, subscription.FontFamilyId, subscription.FontId)
			{
				FontName = subscription.FontName ?? subscription.FontFamilyName,
				StylesCount = subscription.StylesCount,
				ShareEmails = subscription.Sharings?.Select(i => i.Email).ToArray(),
				RemovedEmail = sharing.Email,
				MetaIntent = MetaInfoIntent.ModalRemoveSharing,
				ActionDelegateAsync = CreateActionDelegateForUmbrellaItem(subscription.UmbrellaItemId)
			};

			await _rentalService.HandleRentalActionRequestAsync(request).ConfigureAwait(true);
		}

		private async void AutoRenewCommand_ExecuteAction(SubscriptionViewModel subscription)
		{
			// Marks the toggle busy while the update is in flight; the finally block clears it
			// even if the call throws. The popover is kept, as another one may be opened meanwhile.
			var popoverViewModel = PopoverViewModel;
			popoverViewModel.IsAutoRenewProcessing = true;

			try
			{
				// The popover's current IsAutoRenew value is sent as the new setting.
				var updated = await ApiClient
								  .ApiCall(() => _rentalService.PerformUpdateActionAsync(
									  subscription.UmbrellaItemId,
									  subscription.FontFamilyId,
									  subscription.FontId,
									  null,
									  popoverViewModel.IsAutoRenew,
									  null,
									  default(System.Threading.CancellationToken)), false).ConfigureAwait(true);

				if(!updated)
				{
					// On failure the value is reset to null, leaving the toggle in neither state
					// rather than keeping the value that was not saved.
					popoverViewModel.IsAutoRenew = null;
				}
			}
			finally
			{
				popoverViewModel.IsAutoRenewProcessing = false;
			}
		}

		/// <summary>
		/// The returned delegate binds every dialog action to this umbrella item. Intent,
		/// isAutoUpgrade and parameter are accepted but not passed on.
		/// </summary>
		private FontRentalDialogViewModel.RentalActionDelegateAsync CreateActionDelegateForUmbrellaItem(string umbrellaItemId)
		{
			return async (intent, fontFamilyId, fontId, isTrial, isAutoRenew, isAutoUpgrade, shareEmails, parameter, token) => { return await _rentalService.PerformUpdateActionAsync(umbrellaItemId, fontFamilyId, fontId, isTrial, isAutoRenew, shareEmails, token).ConfigureAwait(true); };
		}

		private async void UpgradeRentalCommand_ExecuteAction(SubscriptionViewModel subscription)
		{
			// Only the family is passed, with no font id, and no action delegate is set.
			var request = new RentalActionRequest(RentalActionTypes.ModalDialog, subscription.FontFamilyId, null)
			{
				FontName = subscription.FontFamilyName,
				StylesCount = subscription.StylesCount,
				MetaIntent = MetaInfoIntent.ModalRental
			};

			await _rentalService.HandleRentalActionRequestAsync(request).ConfigureAwait(true);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public void RaiseNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			// Copied to a local first, so a handler removed between the null check and the call
			// cannot cause a null reference.
			var propertyChanged = PropertyChanged;
			propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

	}
}
