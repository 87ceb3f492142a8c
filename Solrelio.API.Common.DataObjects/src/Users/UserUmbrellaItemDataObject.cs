/*
 * Groups what a user holds for one font or family: four subscription slots (rental, trial, shared,
 * web font), a counter, the font, the family and the user. Each Is…Subscription check is a null
 * test on its slot.
 */
using Solrelio.API.Common.DataObjects.Fonts;
using Newtonsoft.Json;

namespace Solrelio.API.Common.DataObjects.Users
{
	public sealed class UserUmbrellaItemDataObject : DataObjectBase
	{

		[JsonProperty(PropertyName = "fontFamilyID")]
		public string FontFamilyId { get; set; }

		[JsonProperty(PropertyName = "fontID")]
		public string FontId { get; set; }

		[JsonProperty(PropertyName = "trialUserSubscription")]
		public UserSubscriptionDataObject TrialUserSubscription { get; set; }

		[JsonProperty(PropertyName = "userSubscription")]
		public UserSubscriptionDataObject UserSubscription { get; set; }

		[JsonProperty(PropertyName = "sharedUserSubscription")]
		public UserSubscriptionDataObject SharedUserSubscription { get; set; }

		/// <summary>
		/// Reuses the subscription type but is left out of IsActiveSubscription, so a web font
		/// entry alone never makes the item active.
		/// </summary>
		[JsonProperty(PropertyName = "userWebfont")]
		public UserSubscriptionDataObject WebFontSubscription { get; set; }

		[JsonProperty(PropertyName = "userSubscriptionCounter")]
		public UserSubscriptionCounterDataObject UserSubscriptionCounter { get; set; }

		[JsonProperty(PropertyName = "font")]
		public FontDataObject Font { get; set; }

		[JsonProperty(PropertyName = "fontFamily")]
		public FontFamilyDataObject FontFamily { get; set; }

		[JsonProperty(PropertyName = "user")]
		public UserDataObject User { get; set; }

		[JsonIgnore]
		public bool IsRentalSubscription => UserSubscription != null;

		[JsonIgnore]
		public bool IsTrialSubscription => TrialUserSubscription != null;

		[JsonIgnore]
		public bool IsSharedSubscription => SharedUserSubscription != null;

		[JsonIgnore]
		public bool IsWebFontSubscription => WebFontSubscription != null;

		/// <summary>
		/// Null checks come first, so an absent slot is skipped rather than dereferenced; for
		/// example, a trial slot in Pending state alone makes the item active.
		/// </summary>
		[JsonIgnore]
		public bool IsActiveSubscription => (IsRentalSubscription && UserSubscription.IsActiveSubscription) ||
			(IsTrialSubscription && TrialUserSubscription.IsActiveSubscription) ||
			(IsSharedSubscription && SharedUserSubscription.IsActiveSubscription);


	}
}
