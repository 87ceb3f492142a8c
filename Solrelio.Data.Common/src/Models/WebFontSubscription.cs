/*
 * Builds a web font subscription from the same data object shape as user subscriptions, adding
 * page view fields. Its status is derived from page views and the current UTC time instead of a
 * state flag.
 */
using System;
using Belvodex.Commons.Data;
using Solrelio.API.Common.DataObjects.Users;

namespace Solrelio.Data.Common.Models
{
    //-------------------------------------------------------------------------

    public sealed class WebFontSubscription : BaseSubscription
    {
        //---------------------------------------------------------------------

        public DateTime CreatedTime { get; set; }

        public bool IsAutoUpgrade { get; set; }

        public int PageViews { get; set; }

        public int MaxPageViews { get; set; }

        //---------------------------------------------------------------------

        public static WebFontSubscription CreateFromDataObject(User.SubscriptionTypes type, UserSubscriptionDataObject dataObject)
        {
            var subscription = CreateFromDataObject<WebFontSubscription>(type, dataObject);

            if (subscription == null)
                return null;

            subscription.CreatedTime = DateTimeHelpers.CreateFromUnixTimestamp(dataObject.CreatedTimestamp);
            subscription.IsAutoUpgrade = dataObject.IsAutoUpgrade;
            subscription.PageViews = dataObject.PageViews;
            subscription.MaxPageViews = dataObject.MaxPageViews;
            // Active only while PageViews is at most MaxPageViews and expiry is still ahead. For
            // example, 100 of 100 views before expiry is active, but 101 is not. UtcNow is read
            // once here, so the flag does not change as time passes.
            subscription.IsActive = subscription.PageViews <= subscription.MaxPageViews && DateTime.UtcNow < subscription.ExpiresTime;
            // Depends only on time, so an over-limit subscription before expiry is neither active
            // nor expired.
            subscription.IsExpired = DateTime.UtcNow >= subscription.ExpiresTime;
            subscription.IsPaidInFull = dataObject.IsPaidInFull;

            return subscription;
        }
    }
}
