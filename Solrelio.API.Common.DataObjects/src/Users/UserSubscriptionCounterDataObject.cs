/*
 * Holds a current count and its maximum for a subscription.
 */
namespace Solrelio.API.Common.DataObjects.Users
{
	public class UserSubscriptionCounterDataObject : DataObjectBase
	{
		public int Count { get; set; }
		public int MaxCount { get; set; }
	}
}
