/*
 * Holds the user, state, and start and expiry times of one sharing entry, filled by
 * UserSubscription's factory.
 */
using System;
using Solrelio.API.Common.DataObjects.Users;

namespace Solrelio.Data.Common.Models.User
{
    //-------------------------------------------------------------------------

    public class UserSubscriptionSharing : ModelBase
    {
        //---------------------------------------------------------------------

        public User User { get; set; }

        public UserSubscriptionSharingStates State { get; set; }

        public DateTime StartedTime { get; set; }

        public DateTime ExpiresTime { get; set; }
    }
}
