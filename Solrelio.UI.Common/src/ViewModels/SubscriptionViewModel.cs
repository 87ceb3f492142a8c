/*
 * View models that turn user subscriptions, font data, type foundries and collection items into
 * bindable properties whose setters each raise a change notification. A subscription model is
 * built either from an umbrella item plus one of its subscriptions or, with no subscription yet,
 * from family and font data objects. Each factory fills the properties and then calls Refresh,
 * which derives the accessory panel mode and writes expiring counters and texts into the main and
 * side action view models. LoadMetaInformation lays server-provided texts and commands over those
 * actions before refreshing. UpdateExpirationCounters can be called repeatedly to turn an Active
 * subscription into Expired. Sharing entries point back to their subscription weakly, and the
 * foundry and collection-item models are filled by static factories that return null for null
 * input.
 */
using Belvodex.Gettext.Utilities;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using JetBrains.Annotations;
using Belvodex.Commons.Data;
using Belvodex.MVVM.Core;
using Solrelio.API.Common.Collections;
using Solrelio.API.Common.DataObjects.Fonts;
using Solrelio.API.Common.DataObjects.Users;
using Solrelio.Data.Common.Models;
using Solrelio.Data.Common.Models.Fonts;
using Solrelio.Data.Common.Models.User;
using Solrelio.UI.Common.Components;
using Solrelio.Support.UserInterface;
using log4net;

namespace Solrelio.UI.Common.ViewModels
{
	/// <summary>
	/// The constructor does not create the two accessory action objects. AccessoryMainAction and
	/// AccessorySideAction must be assigned before Refresh, LoadMetaInformation or the
	/// OptionsCommand setter runs, because all of them write through those references.
	/// </summary>
	public class SubscriptionViewModel : AbstractViewModel
	{
		#region Logging

		private static readonly ILog Logger = LogManager.GetLogger(typeof(SubscriptionViewModel));

		#endregion

		#region Properties

		private string _id;
		private string _umbrellaItemId;
		private string _fontFamilyId;
		private string _fontId;
		private string _fontName;
		private string _fontFamilyName;
		private int _stylesCount;
		private string _sharingUserEmail;
		/// <summary>
		/// Stays null when the subscription has no sharings; SharingsCount reads that as zero.
		/// </summary>
		private List<SubscriptionSharingViewModel> _sharings;
		private SubscriptionTypes _type;
		private DateTime _expiresTime;
		private DateTime _startedTime;
		private bool _isAutoRenew;
		private bool _isPaidInFull;
		private bool _isWebfontAvailable;
		/// <summary>
		/// Rental month counter, copied from the umbrella item's counter. Both counter fields are
		/// zero when the item has no counter or the model comes from data objects.
		/// </summary>
		private int _counterCurrent;
		private int _counterMaximum;
		private UserSubscriptionState _subscriptionState;
		private ICommand _optionsCommand;
		private FontAccessoryPanelMode _accessoryPanelMode;
		private FontAccessoryPanelActionViewModel _accessoryMainAction;
		private FontAccessoryPanelActionViewModel _accessorySideAction;
		private RentalOptionsPopoverViewModel _rentalOptionsPopover;

		public string Id
		{
			get => _id;
			set
			{
				_id = value;
				RaiseNotifyPropertyChanged(nameof(Id));
			}
		}

		public string UmbrellaItemId
		{
			get => _umbrellaItemId;
			set
			{
				_umbrellaItemId = value;
				RaiseNotifyPropertyChanged(nameof(UmbrellaItemId));
			}
		}

		public string FontFamilyId
		{
			get => _fontFamilyId;
			set
			{
				_fontFamilyId = value;
				RaiseNotifyPropertyChanged(nameof(FontFamilyId));
			}
		}

		public string FontId
		{
			get => _fontId;
			set
			{
				_fontId = value;
				RaiseNotifyPropertyChanged(nameof(FontId));
			}
		}

		public string FontFamilyName
		{
			get => _fontFamilyName;
			set
			{
				_fontFamilyName = value;
				RaiseNotifyPropertyChanged(nameof(FontFamilyName));
			}
		}

		public string FontName
		{
			get => _fontName;
			set
			{
				_fontName = value;
				RaiseNotifyPropertyChanged(nameof(FontName));
			}
		}

		public int StylesCount
		{
			get => _stylesCount;
			set
			{
				_stylesCount = value;
				RaiseNotifyPropertyChanged(nameof(StylesCount));
			}
		}

		/// <summary>
		/// Derived from Sharings and has no field of its own, so the Sharings setter raises this
		/// notification alongside its own.
		/// </summary>
		public int SharingsCount => Sharings?.Count ?? 0;

		public List<SubscriptionSharingViewModel> Sharings
		{
			get => _sharings;
			set
			{
				_sharings = value;
				RaiseNotifyPropertyChanged(nameof(Sharings));
				RaiseNotifyPropertyChanged(nameof(SharingsCount));
			}
		}

		public string SharingUserEmail
		{
			get => _sharingUserEmail;
			set
			{
				_sharingUserEmail = value;
				RaiseNotifyPropertyChanged(nameof(SharingUserEmail));
			}
		}

		public SubscriptionTypes Type
		{
			get => _type;
			set
			{
				_type = value;
				RaiseNotifyPropertyChanged(nameof(Type));
			}
		}

		public DateTime StartedTime
		{
			get => _startedTime;
			set
			{
				_startedTime = value;
				RaiseNotifyPropertyChanged(nameof(StartedTime));
			}
		}

		public DateTime ExpiresTime
		{
			get => _expiresTime;
			set
			{
				_expiresTime = value;
				RaiseNotifyPropertyChanged(nameof(ExpiresTime));
			}
		}

		public bool IsAutoRenew
		{
			get => _isAutoRenew;
			set
			{
				_isAutoRenew = value;
				RaiseNotifyPropertyChanged(nameof(IsAutoRenew));
			}
		}

		public bool IsPaidInFull
		{
			get => _isPaidInFull;
			set
			{
				_isPaidInFull = value;
				RaiseNotifyPropertyChanged(nameof(IsPaidInFull));
			}
		}

		public bool IsWebfontAvailable
		{
			get => _isWebfontAvailable;
			set
			{
				_isWebfontAvailable = value;
				RaiseNotifyPropertyChanged(nameof(IsWebfontAvailable));
			}
		}

		public int CounterCurrent
		{
			get => _counterCurrent;
			set
			{
				_counterCurrent = value;
				RaiseNotifyPropertyChanged(nameof(CounterCurrent));
			}
		}

		public int CounterMaximum
		{
			get => _counterMaximum;
			set
			{
				_counterMaximum = value;
				RaiseNotifyPropertyChanged(nameof(CounterMaximum));
			}
		}

		public UserSubscriptionState SubscriptionState
		{
			// Setting the state does not re-run Refresh; the panel only follows after Refresh or
			// UpdateExpirationCounters is called.
			get { return _subscriptionState; }
			set
			{
				_subscriptionState = value;
				RaiseNotifyPropertyChanged(nameof(SubscriptionState));
			}
		}

		public FontAccessoryPanelMode AccessoryPanelMode
		{
			get => _accessoryPanelMode;
			set
			{
				_accessoryPanelMode = value;
				RaiseNotifyPropertyChanged(nameof(AccessoryPanelMode));
			}
		}

		public FontAccessoryPanelActionViewModel AccessoryMainAction
		{
			get => _accessoryMainAction;
			set
			{
				_accessoryMainAction = value;
				RaiseNotifyPropertyChanged(nameof(AccessoryMainAction));
			}
		}

		public FontAccessoryPanelActionViewModel AccessorySideAction
		{
			get => _accessorySideAction;
			set
			{
				_accessorySideAction = value;
				RaiseNotifyPropertyChanged(nameof(AccessorySideAction));
			}
		}

		public ICommand OptionsCommand
		{
			get => _optionsCommand;
			set
			{
				_optionsCommand = value;
				RaiseNotifyPropertyChanged(nameof(OptionsCommand));
				// AccessoryMainAction must already be set, or this setter throws after the
				// notification has been raised. The command is forwarded to the main action with
				// this model as its parameter, and a null command turns the options button off.
				AccessoryMainAction.IsOptionsButton = value != null;
				AccessoryMainAction.OptionsCommand = _optionsCommand;
				AccessoryMainAction.OptionsCommandParameter = this;
			}
		}

		public RentalOptionsPopoverViewModel RentalOptionsPopover
		{
			get => _rentalOptionsPopover;
			set
			{
				_rentalOptionsPopover = value;
				RaiseNotifyPropertyChanged(nameof(RentalOptionsPopover));
			}
		}

		/// <summary>
		/// An active free trial, and one upgraded within the trial, have the Active state too; the
		/// subscription type tells them apart.
		/// </summary>
		public bool IsActiveSubscription => SubscriptionState == UserSubscriptionState.Active;

		#endregion

		#region Public Methods

		public static SubscriptionViewModel CreateFromUmbrellaItem(UserUmbrellaItem umbrellaItem)
		{
			// A null umbrellaItem yields a null subscription here, so the overload below returns
			// null instead of throwing.
			return CreateFromUmbrellaItem(umbrellaItem, umbrellaItem?.BestSubscription);
		}

		public static SubscriptionViewModel CreateFromUmbrellaItem(UserUmbrellaItem umbrellaItem, UserSubscription subscription)
		{
			if (umbrellaItem == null || subscription == null)
			{
				return null;
			}

			// The object initializer assigns the properties in order, and each one raises its
			// notification. A font-level item counts as one style; a family-level item takes the
			// family's StylesCount, or 0 when FontFamily is null, so a family of 14 styles with no
			// font gives 14. The counters fall back to 0 when the item has no Counter. Fresh
			// action objects are created here because Refresh writes into them.
			SubscriptionViewModel model = new SubscriptionViewModel
			{
				Id = subscription.Id,
				UmbrellaItemId = umbrellaItem.Id,
				FontFamilyId = umbrellaItem.FontFamily?.Id,
				FontId = umbrellaItem.Font?.Id,
				FontName = umbrellaItem.Font?.Name,
				FontFamilyName = umbrellaItem.FontFamily?.Name,
				StylesCount = umbrellaItem.Font == null ? umbrellaItem.FontFamily?.StylesCount ?? 0 : 1,
				SharingUserEmail = subscription.SharingUser?.Email,
				SubscriptionState = subscription.State,
				Type = subscription.Type,
				StartedTime = subscription.StartedTime,
				ExpiresTime = subscription.ExpiresTime,
				IsAutoRenew = subscription.IsAutoRenew,
				IsPaidInFull = subscription.IsPaidInFull,
				IsWebfontAvailable = umbrellaItem.FontFamily?.IsWebfont ?? false,
				AccessoryMainAction = new FontAccessoryPanelActionViewModel(),
				AccessorySideAction = new FontAccessoryPanelActionViewModel(),
				CounterCurrent = umbrellaItem.Counter?.Count ?? 0,
				CounterMaximum = umbrellaItem.Counter?.MaxCount ?? 0
			};

			// The null-conditional comparison is false for a null list and for an empty one, so
			// Sharings stays null in both cases.
			if (subscription.Sharings?.Count > 0)
			{
				model.Sharings = new List<SubscriptionSharingViewModel>();
				
				foreach (UserSubscriptionSharing userSubscriptionSharing in subscription.Sharings)
				{
					// An active but cancelled sharing is shown as cancelled. Only an active sharing can
					// still be cancelled. The sharing's User must not be null.
					model.Sharings.Add(new SubscriptionSharingViewModel(model, userSubscriptionSharing.User.Email, userSubscriptionSharing.State == UserSubscriptionSharingStates.ActiveCancelled, userSubscriptionSharing.State == UserSubscriptionSharingStates.Active));
				}
			}

			// Runs last, after Sharings is filled, because it reads every property set above,
			// including SharingsCount for the rental sharing badge.
			model.Refresh();

			return model;
		}

		/// <summary>
		/// This builds a model for a font that has no subscription yet. The state is None, so
		/// Refresh always takes the inactive branch.
		/// </summary>
		public static SubscriptionViewModel CreateFromDataObject(FontFamilyDataObject familyDataObject, FontDataObject fontDataObject = null)
		{
			if (familyDataObject == null)
			{
				return null;
			}

			// StylesCount takes the family's StyleCount for a family-level model and 1 when a
			// single font is given. Identity, dates, counters and flags keep their type defaults.
			SubscriptionViewModel model = new SubscriptionViewModel
			{
				FontId = fontDataObject?.Id,
				FontFamilyId = familyDataObject.Id,
				FontName = fontDataObject?.Name,
				FontFamilyName = familyDataObject.Name,
				StylesCount = fontDataObject == null ? familyDataObject.StyleCount : 1,
				// Not known:
				SubscriptionState = UserSubscriptionState.None,
				// Not known:
				Type = default(SubscriptionTypes),
				IsWebfontAvailable = familyDataObject.IsUserWebfontsAvailable,
				AccessoryMainAction = new FontAccessoryPanelActionViewModel(),
				AccessorySideAction = new FontAccessoryPanelActionViewModel()
			};

			// Only the panel mode is chosen here; no expiring counters or texts are filled in the
			// action objects.
			model.Refresh();

			return model;
		}

		#endregion

		#region Constructors

		public SubscriptionViewModel()
		{
			// The popover receives this model when it is built, and it is the only child object
			// the constructor creates.
			RentalOptionsPopover = new RentalOptionsPopoverViewModel(this);
		}

		/// <summary>
		/// Works in two passes. The first switch picks AccessoryPanelMode from the state and type
		/// for every state; only an Active state reaches the second switch, which fills the
		/// expiring counter and texts. Nothing is cleared beforehand, so any action field the
		/// current branch does not write keeps its earlier value.
		/// </summary>
		public void Refresh()
		{
			bool isActiveSubscription = false;

			switch (SubscriptionState)
			{
				case UserSubscriptionState.Active:
				{
					isActiveSubscription = true;

					switch (Type)
					{
						case SubscriptionTypes.Rental:
							AccessoryPanelMode = FontAccessoryPanelMode.ExpiringMain;
							break;
						case SubscriptionTypes.FreeTrial:
							AccessoryPanelMode = FontAccessoryPanelMode.ExpiringSideAndDefaultMain;
							break;
						case SubscriptionTypes.Shared:
							AccessoryPanelMode = FontAccessoryPanelMode.ExpiringMain;
							break;
						// Active types other than Rental, FreeTrial and Shared get only this mode.
						// The second switch has no case for them, so their action fields stay as
						// they were.
						default:
							AccessoryPanelMode = FontAccessoryPanelMode.DefaultSideAndDefaultMain;
							break;
					}

					break;
				}
				default:
				{
					// An inactive rental expands the main action. Unless it is paid in full, the
					// uptitle reports the month counter as expired (for example month 3 of 12); a
					// paid-in-full rental clears the uptitle to null.
					if (Type == SubscriptionTypes.Rental)
					{
						AccessoryPanelMode = FontAccessoryPanelMode.ExpandedMain;
						AccessoryMainAction.ActionUptitle = (!IsPaidInFull ? Translator.TranslateFormat("Month <b>{0}</b> of <b>{1}</b> expired", CounterCurrent, CounterMaximum) : null);
					}
					else
					{
						// For other inactive types, a single-font model shows default side and
						// main actions, while a family-level model with a null FontId expands the
						// main action.
						AccessoryPanelMode = FontId != null ? FontAccessoryPanelMode.DefaultSideAndDefaultMain : FontAccessoryPanelMode.ExpandedMain;
					}

					break;
				}
			}

			if (!isActiveSubscription)
			{
				return;
			}

			// Computed once before the type switch. Rental and Shared show this value and unit,
			// while the free trial uses the minutes variant below.
			Tuple<int, string> expiresInValueAndUnit = DateTimeHelpers.GetTimeRemainingStringAndValue(ExpiresTime);

			switch (Type)
			{
				case SubscriptionTypes.Rental:
					AccessoryMainAction.ActionType = IsWebfontAvailable ? ActionTypes.RentalWithWebfont : ActionTypes.RentalDesktopOnly;
					AccessoryMainAction.ExpiringCounterType = IsWebfontAvailable ? ExpiringCounterTypes.RentalWithWebfont : ExpiringCounterTypes.RentalDesktopOnly;
					AccessoryMainAction.ExpiringValue = expiresInValueAndUnit.Item1;
					AccessoryMainAction.ExpiringUnitInfo = expiresInValueAndUnit.Item2;
					AccessoryMainAction.ExpiringTypeInfo = IsAutoRenew ? Translator.Translate("to Auto-Renew") : Translator.Translate("to Expiration");
					AccessoryMainAction.IsWebfontBadge = IsWebfontAvailable;
					AccessoryMainAction.ActionUptitle = Translator.TranslateFormat("Month <b>{0}</b> of <b>{1}</b>", CounterCurrent, CounterMaximum);
					AccessoryMainAction.ActionSubtitle = Translator.TranslateNum("{0} Style", "{0} Styles", StylesCount);
					// Shows the sharing count as text, so three sharings give 3; null hides the
					// badge when there are none.
					AccessoryMainAction.SharingInfo = SharingsCount > 0 ? SharingsCount.ToString() : null;

					// Comes after the rental action type is set, so a fully paid rental ends up
					// with the Download action.
					if (IsPaidInFull)
					{
						AccessoryMainAction.ActionType = ActionTypes.Download;
					}
					break;
				case SubscriptionTypes.FreeTrial:
					{
						// In this case the main action only gets the counter type. The value, unit
						// and expiry text go to the side action, which also receives the free
						// trial action type.
						Tuple<int, string> expiresInMinutesValueAndUnit = DateTimeHelpers.GetTimeRemainingMinutesStringAndValue(ExpiresTime);

						AccessorySideAction.ActionType = ActionTypes.FreeTrial;

						// Free trial counter should be displayed in minutes.
						AccessoryMainAction.ExpiringCounterType = ExpiringCounterTypes.FreeTrial;
						AccessorySideAction.ExpiringValue = expiresInMinutesValueAndUnit.Item1;
						AccessorySideAction.ExpiringUnitInfo = expiresInMinutesValueAndUnit.Item2;
						AccessorySideAction.ExpiringTypeInfo = Translator.Translate("to Expiration");
						break;
					}
				case SubscriptionTypes.Shared:
					// Overrides any options button turned on by the OptionsCommand setter, so a
					// shared subscription shows none after a refresh.
					AccessoryMainAction.IsOptionsButton = false;
					AccessoryMainAction.ExpiringCounterType = ExpiringCounterTypes.Shared;
					AccessoryMainAction.ExpiringValue = expiresInValueAndUnit.Item1;
					AccessoryMainAction.ExpiringUnitInfo = expiresInValueAndUnit.Item2;
					AccessoryMainAction.ExpiringTypeInfo = IsAutoRenew ? Translator.Translate("to Auto-Renew") : Translator.Translate("to Expiration");
					AccessoryMainAction.ActionUptitle = Translator.TranslateNum("{0} Style", "{0} Styles", StylesCount);
					AccessoryMainAction.ActionSubtitle = null;
					// For a shared subscription the sharing slot holds the sharing user's email
					// instead of a count, and the styles text moves from the subtitle to the
					// uptitle.
					AccessoryMainAction.SharingInfo = SharingUserEmail;
					break;
			}
		}

		/// <summary>
		/// Fills in the server-provided action texts, then calls Refresh. Refresh may overwrite
		/// subtitles and uptitles set here for active subscriptions. Any intent other than
		/// OverviewRental or OverviewTrial throws.
		/// </summary>
		public void LoadMetaInformation(MetaInfoItemDataObject metaInfo, ICommand command = null, object commandParameter = null)
		{
			// metaInfo must not be null. Its Intent decides whether the main (rental) action or
			// the side (trial) action receives the texts, the enabled flag and the command.
			switch (metaInfo.Intent)
			{
				case MetaInfoIntent.OverviewRental:
					AccessoryMainAction.ActionType = IsWebfontAvailable ? ActionTypes.RentalWithWebfont : ActionTypes.RentalDesktopOnly;
					AccessoryMainAction.ActionTitle = metaInfo.ActionTitle;
					AccessoryMainAction.ActionSubtitle = metaInfo.ActionSubtitle;
					AccessoryMainAction.IsActionEnabled = metaInfo.IsActionEnabled;
					AccessoryMainAction.ActionCommand = command;
					AccessoryMainAction.ActionCommandParameter = commandParameter;
					// The server subtitle is copied only for a model without a subscription, such
					// as one built by the data-object factory.
					if (SubscriptionState == UserSubscriptionState.None)
					{
						AccessoryMainAction.Subtitle = metaInfo.Subtitle;
					}

					// An action title of exactly Download counts as full payment and sets
					// IsPaidInFull. That flag stays set for later Refresh calls, so an active
					// rental keeps the Download action.
					if (IsPaidInFull || metaInfo.ActionTitle == "Download")
					{
						IsPaidInFull = true;

						AccessoryMainAction.ActionType = ActionTypes.Download;
					}
					break;
				case MetaInfoIntent.OverviewTrial:
					AccessorySideAction.ActionType = ActionTypes.FreeTrial;
					AccessorySideAction.ActionTitle = metaInfo.ActionTitle;
					AccessorySideAction.ActionSubtitle = metaInfo.ActionSubtitle;
					AccessorySideAction.IsActionEnabled = metaInfo.IsActionEnabled;
					AccessorySideAction.ActionCommand = command;
					AccessorySideAction.ActionCommandParameter = commandParameter;

					// A disabled trial on a paid-in-full item gets a fixed subtitle in place of
					// the server one.
					if (!metaInfo.IsActionEnabled && IsPaidInFull)
					{
						AccessorySideAction.ActionSubtitle = "Not available";
					}
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(metaInfo.Intent), metaInfo.Intent, null);
			}

			// Update counters and states.
			Refresh();
		}

		/// <summary>
		/// Refreshes the panel and marks an active subscription as expired once its time has run out.
		/// </summary>
		/// <returns>True if the subscription has just been marked as expired.</returns>
		public bool UpdateExpirationCounters()
		{
			// Make sure the panel is freshly refreshed from the subscription values (might not be done lately if the subscription exists, is expired, but has not been modified).
			Refresh();

			// Only the Active state expires here; an active free trial has that state as well.
			if (SubscriptionState == UserSubscriptionState.Active)
			{
				// Expiry is detected when the helper reports zero seconds left. The state changes
				// after Refresh has run, so the panel keeps its active layout until the next call,
				// whose Refresh takes the inactive branch; the true result lets the caller react
				// to the change.
				if (DateTimeHelpers.GetSecondsRemaining(ExpiresTime) == 0)
				{
					SubscriptionState = UserSubscriptionState.Expired;
					return true;
				}
			}

			return false;
		}

		#endregion
	}

	public sealed class SubscriptionSharingViewModel : AbstractViewModel
	{
		#region Properties

		/// <summary>
		/// Held weakly so a sharing entry does not keep its parent subscription alive; the parent
		/// holds the strong reference through its Sharings list.
		/// </summary>
		private WeakReference<SubscriptionViewModel> _subscription;
		private string _email;
		private bool _isCancelled;
		private bool _canCancel;

		[UsedImplicitly]
		public SubscriptionViewModel Subscription
		{
			// Returns null when no parent was set or the parent has been collected.
			get
			{
				SubscriptionViewModel result = null;
				if (_subscription != null)
				{
					_subscription.TryGetTarget(out result);
				}
				return result;
			}
			set
			{
				_subscription = new WeakReference<SubscriptionViewModel>(value);
				RaiseNotifyPropertyChanged(nameof(Subscription));
			}
		}

		public string Email
		{
			get => _email;
			set
			{
				_email = value;
				RaiseNotifyPropertyChanged(nameof(Email));
			}
		}

		public bool IsCancelled
		{
			get => _isCancelled;
			set
			{
				_isCancelled = value;
				RaiseNotifyPropertyChanged(nameof(IsCancelled));
			}
		}
		
		public bool CanCancel
		{
			get => _canCancel;
			set
			{
				_canCancel = value;
				RaiseNotifyPropertyChanged(nameof(CanCancel));
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// The defaults describe a sharing that is not cancelled and can still be cancelled. The
		/// umbrella factory passes both flags, derived from the sharing state.
		/// </summary>
		public SubscriptionSharingViewModel(SubscriptionViewModel subscription, string email, bool isCancelled = false, bool canCancel = true)
		{
			Subscription = subscription;
			Email = email;
			IsCancelled = isCancelled;
			CanCancel = canCancel;
		}

		#endregion
	}

	/// <summary>
	/// Display model for a type foundry, filled once by its static factory.
	/// </summary>
	public class TypeFoundryViewModel : AbstractViewModel, IIdentifiedCollectionItem
	{
		#region Properties

		private string _id;
		private bool _isAvailable;
		private string _foundryName;
		private string _detailText;
		private string _thumbnailAssetUri;
		private System.Windows.Media.Color _backgroundColor;

		public string Id
		{
			get => _id;
			set
			{
				_id = value;
				RaiseNotifyPropertyChanged(nameof(Id));
			}
		}

		public bool IsAvailable
		{
			get => _isAvailable;
			set
			{
				_isAvailable = value;
				RaiseNotifyPropertyChanged(nameof(IsAvailable));
			}
		}

		public string FoundryName
		{
			get => _foundryName;
			set
			{
				_foundryName = value;
				RaiseNotifyPropertyChanged(nameof(FoundryName));
			}
		}

		public string DetailText
		{
			get => _detailText;
			set
			{
				_detailText = value;
				RaiseNotifyPropertyChanged(nameof(DetailText));
			}
		}

		public string ThumbnailAssetUri
		{
			get => _thumbnailAssetUri;
			set
			{
				_thumbnailAssetUri = value;
				RaiseNotifyPropertyChanged(nameof(ThumbnailAssetUri));
			}
		}

		public System.Windows.Media.Color BackgroundColor
		{
			get => _backgroundColor;
			set
			{
				_backgroundColor = value;
				RaiseNotifyPropertyChanged(nameof(BackgroundColor));
			}
		}

		#endregion

		#region Public Methods

		public static TypeFoundryViewModel CreateFromDataObject(TypeFoundryDataObject dataObject)
		{
			if (dataObject == null)
			{
				return null;
			}

			// Joins two plural-aware counts with one space; for 2 families and 1 font the English
			// forms read 2 Families 1 Font.
			string detailText = $"{Translator.TranslateNum("{0} Family", "{0} Families", dataObject.FontFamiliesCount)} {Translator.TranslateNum("{0} Font", "{0} Fonts", dataObject.FontsCount)}";

			// DpiUtilities chooses the thumbnail URI from the normal and retina logos.
			return new TypeFoundryViewModel
			{
				Id = dataObject.Id,
				IsAvailable = dataObject.IsAvailable,
				FoundryName = dataObject.Name,
				DetailText = detailText,
				ThumbnailAssetUri = DpiUtilities.GetOptimalImageUri(dataObject.Logo, dataObject.LogoRetina),
				BackgroundColor = dataObject.Color
			};
		}

		#endregion
	}

	/// <summary>
	/// Collection entry that wraps a font family view model together with its availability and sort
	/// position.
	/// </summary>
	public sealed class UserCollectionItemViewModel : AbstractViewModel, IIdentifiedCollectionItem
	{
		#region Properties

		private string _id;
		private bool _isAvailable;
		private int _sortOrder;
		private FontFamilyViewModel _fontFamily;

		public string Id
		{
			get { return _id; }
			set
			{
				_id = value;
				RaiseNotifyPropertyChanged(nameof(Id));
			}
		}

		public bool IsAvailable
		{
			get { return _isAvailable; }
			set
			{
				_isAvailable = value;
				RaiseNotifyPropertyChanged(nameof(IsAvailable));
			}
		}

		public int SortOrder
		{
			get { return _sortOrder; }
			set
			{
				_sortOrder = value;
				RaiseNotifyPropertyChanged(nameof(SortOrder));
			}
		}

		public FontFamilyViewModel FontFamily
		{
			get { return _fontFamily; }
			set
			{
				_fontFamily = value;
				RaiseNotifyPropertyChanged(nameof(FontFamily));
			}
		}

		#endregion

		#region Public Methods

		public static UserCollectionItemViewModel CreateFromDataObject(UserCollectionItemDataObject dataObject)
		{
			if (dataObject == null)
			{
				return null;
			}

			// The nested family data object goes through FontFamilyViewModel's own factory; Id,
			// availability and sort order are copied unchanged.
			return new UserCollectionItemViewModel
			{
				Id = dataObject.Id,
				IsAvailable = dataObject.IsAvailable,
				SortOrder = dataObject.SortOrder,
				FontFamily = FontFamilyViewModel.CreateFromDataObject(dataObject.FontFamily)
			};
		}

		#endregion
	}
}
