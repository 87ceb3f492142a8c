/*
 * View model for one item of the user's subscriptions that collections can identify. Every
 * settable property raises a change notification on each assignment, even when the value is
 * unchanged. CreateFromUmbrellaItem builds an item from a data model and its subscription, and it
 * prefers the item's single font over its font family for the id, name, style count and image.
 */
using Belvodex.MVVM.Core;
using Solrelio.API.Common.Collections;
using Solrelio.Data.Common.Models.Fonts;
using Solrelio.Data.Common.Models.User;
using Solrelio.UI.Common.ViewModels;
using Solrelio.Support.UserInterface;

namespace Solrelio.UI.Pages
{
	public sealed class UserUmbrellaItemViewModel : AbstractViewModel, IIdentifiedCollectionItem
	{
		private string _id;
		public string Id
		{
			get => _id;
			set
			{
				_id = value;
				RaiseNotifyPropertyChanged();
			}
		}

		public bool IsAvailable => true;

		private string _fontFamilyId;
		public string FontFamilyId
		{
			get => _fontFamilyId;
			set
			{
				_fontFamilyId = value;
				RaiseNotifyPropertyChanged();
			}
		}

		private string _fontId;

		public string FontId
		{
			get => _fontId;
			set
			{
				_fontId = value;
				RaiseNotifyPropertyChanged();
			}
		}

		private string _fontName = null;
		public string FontName
		{
			get => _fontName;
			set
			{
				_fontName = value;
				RaiseNotifyPropertyChanged();
			}
		}

		private string _fileExtension;

		public string FileExtension
		{
			get => _fileExtension;
			set
			{
				_fileExtension = value;
				RaiseNotifyPropertyChanged();
			}
		}

		private int _stylesCount = 0;
		public  int StylesCount
		{
			get => _stylesCount;
			set
			{
				_stylesCount = value;
				RaiseNotifyPropertyChanged();
			}
		}

		private string _subscriptionImageUri;
		public string SubscriptionImageUri
		{
			get => _subscriptionImageUri;
			set
			{
				_subscriptionImageUri = value;
				RaiseNotifyPropertyChanged();
			}
		}

		/// <summary>
		/// Starts true, and nothing in this class sets it to false.
		/// </summary>
		private bool _isMetaInfoIncomplete = true;
		public bool IsMetaInfoIncomplete
		{ 
			get => _isMetaInfoIncomplete;
			set
			{
				_isMetaInfoIncomplete = value;
				RaiseNotifyPropertyChanged();
			}
		}

		private bool _isDeletable = false;
		public bool IsDeletable
		{
			get => _isDeletable;
			set
			{
				_isDeletable = value;
				RaiseNotifyPropertyChanged();
			}
		}

		private bool _isProcessing = false;
		public bool IsProcessing
		{
			get => _isProcessing;
			set
			{
				_isProcessing = value;
				RaiseNotifyPropertyChanged();
			}
		}

		private SubscriptionViewModel _subscription;
		public SubscriptionViewModel Subscription
		{
			get => _subscription;
			set
			{
				_subscription = value;
				RaiseNotifyPropertyChanged();
			}
		}

		/// <summary>
		/// Both arguments must be non-null, because model.Id and subscription.IsTrial are read
		/// directly. IsDeletable follows the subscription's trial flag.
		/// </summary>
		public static UserUmbrellaItemViewModel CreateFromUmbrellaItem(UserUmbrellaItem model, UserSubscription subscription)
		{
			// Example: a single font gives StylesCount 1 along with that font's name and images.
			// With no font, a family with 12 styles gives 12. With neither, StylesCount is 0,
			// FontName is "Undefined" and the image lookup receives two nulls.
			return new UserUmbrellaItemViewModel
			{
				Id = model.Id,
				FontFamilyId = model.FontFamily?.Id,
				FontId = model.Font?.Id,
				FontName = model.Font?.Name ?? model.FontFamily?.Name ?? "Undefined",
				FileExtension = model.Font?.Extension,
				StylesCount = model.Font == null ? model.FontFamily?.StylesCount ?? 0 : 1,
				SubscriptionImageUri = model.Font == null ? 
					DpiUtilities.GetOptimalImageUri(model.FontFamily?.SubscriptionImage, model.FontFamily?.SubscriptionImageRetina) :
					DpiUtilities.GetOptimalImageUri(model.Font.SubscriptionImage, model.Font.SubscriptionImageRetina),
				Subscription = SubscriptionViewModel.CreateFromUmbrellaItem(model, subscription),
				IsDeletable = subscription.IsTrial,
			};
		}

		/// <summary>
		/// Passes the call to the subscription view model and returns false when there is no
		/// subscription.
		/// </summary>
		public bool UpdateExpirationCounters() => Subscription?.UpdateExpirationCounters() ?? false;
	}
}
