namespace Solrelio.API.Common.DataObjects.Users
{
    /// <summary>
    /// Value 3 is an active subscription that has been cancelled, as in the sharing states.
    /// </summary>
    public enum UserSubscriptionState
    {
        /// <summary>
        /// Client-side value for having no subscription at all.
        /// </summary>
        None = -1,
        Active = 0,
        Expired = 1,
        Paused = 2,
        Cancelled = 3,
        PaidInFull = 4,
        Pending = 5
    }
}
