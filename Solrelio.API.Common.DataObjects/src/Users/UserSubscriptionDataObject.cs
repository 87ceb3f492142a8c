/*
 * Subscription record with title, state, timestamps, page-view quota, sharing list and owner;
 * integer flags from the server get boolean views that are kept out of serialisation.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Solrelio.API.Common.DataObjects.Users
{
	public sealed class UserSubscriptionDataObject : DataObjectBase
	{

		public string Title { get; set; }

		/// <summary>
		/// Raw state number, compared against UserSubscriptionState values by IsActiveSubscription.
		/// </summary>
		[JsonProperty(PropertyName = "state")]
		public int FlagState { get; set; }

		[JsonProperty(PropertyName = "trial")]
		public int FlagTrial { get; set; }

		/// <summary>
		/// Emails and Sharings come from separate keys and are not kept in step with each other
		/// here.
		/// </summary>
		[JsonProperty(PropertyName = "sharingEmails")]
		public string[] SharingEmails { get; set; }

		[JsonProperty(PropertyName = "paidInFull")]
		public int FlagPaidInFull { get; set; }

		[JsonProperty(PropertyName = "trialCanceled")]
		public int FlagTrialCanceled { get; set; }

		[JsonProperty(PropertyName = "created")]
		public long CreatedTimestamp { get; set; }

		[JsonProperty(PropertyName = "started")]
		public long StartedTimestamp { get; set; }

		[JsonProperty(PropertyName = "expires")]
		public long ExpiresTimestamp { get; set; }

		[JsonProperty(PropertyName = "pageViews")]
		public int PageViews { get; set; }

		[JsonProperty(PropertyName = "maxPageViews")]
		public int MaxPageViews { get; set; }

		[JsonProperty(PropertyName = "autoRenew")]
		public int FlagAutoRenew { get; set; }

		[JsonProperty(PropertyName = "autoUpgrade")]
		public int FlagAutoUpgrade { get; set; }

		[JsonProperty(PropertyName = "sharings")]
		public IList<UserSubscriptionSharingDataObject> Sharings { get; set; }

		[JsonProperty(PropertyName = "user")]
		public UserDataObject User { get; set; }

		/// <summary>
		/// Each flag view is true only when the server sent exactly 1.
		/// </summary>
		[JsonIgnore]
		public bool IsFreeTrial => FlagTrial == 1;

		[JsonIgnore]
		public bool IsPaidInFull => FlagPaidInFull == 1;

		[JsonIgnore]
		public bool IsAutoRenew => FlagAutoRenew == 1;

		[JsonIgnore]
		public bool IsAutoUpgrade => FlagAutoUpgrade == 1;

		[JsonIgnore]
		public bool IsTrialCancelled => FlagTrialCanceled == 1;

		/// <summary>
		/// Active covers three states, Active, PaidInFull and Pending; any other state, including
		/// one the enum does not define, is inactive, whatever the trial and paid-in-full flags
		/// say.
		/// </summary>
		[JsonIgnore]
		public bool IsActiveSubscription => FlagState == (int) UserSubscriptionState.Active || FlagState == (int) UserSubscriptionState.PaidInFull || FlagState == (int) UserSubscriptionState.Pending;
	}
}
