namespace Solrelio.API.Common.DataObjects.Users
{
    /// <summary>
    /// Value 3 is left unused here, unlike the sharing states.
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
        PaidInFull = 4,
        Pending = 5
    }
}
