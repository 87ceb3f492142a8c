/*
 * Contract for view models exposing a subscription state, a subscription type and an incomplete
 * meta info flag.
 */
using Solrelio.API.Common.DataObjects.Users;
using Solrelio.Data.Common.Models.User;

namespace Solrelio.Rentals.ViewModels
{
    public interface IMetadataAwareViewModel
    {
        UserSubscriptionState SubscriptionState { get; set; }

        SubscriptionTypes Type { get; set; }

        bool IsMetaInfoIncomplete { get; set; }
    }
}
