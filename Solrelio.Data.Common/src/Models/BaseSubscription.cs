/*
 * Holds the fields shared by user and web font subscriptions, plus a generic factory that copies
 * the common values from a UserSubscriptionDataObject into a new instance of the requested
 * subclass. Subclass factories call it first, then fill their own fields and derive IsActive,
 * IsExpired and IsPaidInFull. The base factory leaves those three at their defaults.
 */
using System;
using Belvodex.Commons.Data;
using Solrelio.API.Common.DataObjects.Users;

namespace Solrelio.Data.Common.Models
{
    //-------------------------------------------------------------------------

    public class BaseSubscription : ModelBase
    {
        //---------------------------------------------------------------------

        public User.SubscriptionTypes Type { get; set; }

        public string Title { get; set; }

        public bool IsTrial { get; set; }

        public bool IsTrialCancelled { get; set; }

        public DateTime StartedTime { get; set; }

        public DateTime ExpiresTime { get; set; }

        public bool IsPaidInFull { get; set; }

        public bool IsActive { get; set; }

        public bool IsExpired { get; set; }

        //---------------------------------------------------------------------

        protected static T CreateFromDataObject<T>(User.SubscriptionTypes type, UserSubscriptionDataObject dataObject)
            where T : BaseSubscription, new()
        {
            // A null data object yields null, so subclass factories must check the result before
            // filling their own fields.
            if (dataObject == null)
                return null;

            var subscription = new T();
            subscription.Id = dataObject.Id;
            subscription.RecordState = dataObject.RecordState;

            // The type comes from the caller, not the data object, so the same data object shape
            // can back rental, trial, shared or web font subscriptions.
            subscription.Type = type;
            subscription.Title = dataObject.Title;
            subscription.IsTrial = dataObject.IsFreeTrial;
            subscription.StartedTime = DateTimeHelpers.CreateFromUnixTimestamp(dataObject.StartedTimestamp);
            subscription.ExpiresTime = DateTimeHelpers.CreateFromUnixTimestamp(dataObject.ExpiresTimestamp);
            subscription.IsTrialCancelled = dataObject.IsTrialCancelled;

            return subscription;
        }

        public override string ToString()
        {
            return $"{base.ToString()}, {nameof(Title)}: {Title}, {nameof(IsTrial)}: {IsTrial}";
        }
    }
}
