using Newtonsoft.Json;

namespace Solrelio.API.Common.DataObjects.Users
{
	/// <summary>
	/// One person a subscription is shared with.
	/// </summary>
	public class UserSubscriptionSharingDataObject : DataObjectBase
	{
		public UserDataObject User { get; set; }

		[JsonProperty(PropertyName = "state")]
		public int FlagState { get; set; }

		[JsonIgnore]
		public UserSubscriptionSharingStates State => (UserSubscriptionSharingStates) FlagState;

		public long StartedTimestamp { get; set; }

		public long ExpiresTimestamp { get; set; }


	}
}
