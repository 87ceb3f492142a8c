/*
 * Builds a user subscription in three steps. The base factory first copies the shared fields. The
 * state flag is then read to derive the paid, active and expired flags. Finally the nested sharing
 * user and sharing records are converted.
 */
using System;
using System.Collections.Generic;
using Solrelio.API.Common.DataObjects.Users;
using Belvodex.Commons.Data;

namespace Solrelio.Data.Common.Models.User
{ 
    //-------------------------------------------------------------------------

    public class UserSubscription : BaseSubscription
    {
        //---------------------------------------------------------------------

        public UserSubscriptionState State { get; set; }

        public bool IsAutoRenew { get; set; }

        public List<UserSubscriptionSharing> Sharings { get; set; }

        public User SharingUser { get; set; }

        //---------------------------------------------------------------------

        public static UserSubscription CreateFromDataObject(SubscriptionTypes type, UserSubscriptionDataObject dataObject)
        {
            var subscription = CreateFromDataObject<UserSubscription>(type, dataObject);

            if (subscription == null)
                return null;

            // FlagState is cast straight to UserSubscriptionState, so its numbers must match that
            // enum.
            subscription.State = (UserSubscriptionState)dataObject.FlagState;
            subscription.IsAutoRenew = dataObject.IsAutoRenew;
            subscription.IsPaidInFull = subscription.State == UserSubscriptionState.PaidInFull;
            // Active covers the Active and Cancelled states, plus PaidInFull when the start is
            // before expiry. For example, PaidInFull with start before expiry gives IsPaidInFull
            // and IsActive true, while Expired gives only IsExpired.
            subscription.IsActive = subscription.State == UserSubscriptionState.Active || 
                subscription.State == UserSubscriptionState.Cancelled ||
                (subscription.IsPaidInFull && subscription.StartedTime < subscription.ExpiresTime);
            subscription.IsExpired = subscription.State == UserSubscriptionState.Expired;
            subscription.SharingUser = User.CreateFromDataObject(dataObject.User);

            // When the data has no sharings, Sharings stays null rather than empty, so readers
            // must null-check it.
            if (dataObject.Sharings != null)
            {
                subscription.Sharings = new List<UserSubscriptionSharing>(dataObject.Sharings.Count);

                foreach (var sharingData in dataObject.Sharings)
                {
                    // Each sharing gets only User, State and times. Its Id and RecordState keep
                    // their defaults, so its IsAvailable is true.
                    subscription.Sharings.Add(new UserSubscriptionSharing
                    {
                        User = User.CreateFromDataObject(sharingData.User),

                        State = sharingData.State,
                        StartedTime = DateTimeHelpers.CreateFromUnixTimestamp(sharingData.StartedTimestamp),
                        ExpiresTime = DateTimeHelpers.CreateFromUnixTimestamp(sharingData.ExpiresTimestamp)
                    });
                }
            }

            return subscription;
        }
    }
}
