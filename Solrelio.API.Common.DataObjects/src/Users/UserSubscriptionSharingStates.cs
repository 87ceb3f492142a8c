/*
 * Gives sharing states 0 to 4, with the same numbers and meanings as the first five subscription
 * states.
 */
namespace Solrelio.API.Common.DataObjects.Users
{
    public enum UserSubscriptionSharingStates
    {
        Active = 0,
        Expired = 1,
        Paused = 2,
        ActiveCancelled = 3,
        PaidInFull = 4
    }
}
