/*
 * Holds a Count and MaxCount pair copied from a counter data object; a null data object gives
 * null.
 */
using Solrelio.API.Common.DataObjects.Users;

namespace Solrelio.Data.Common.Models.User
{
    //-------------------------------------------------------------------------

    public class UserSubscriptionCounter : ModelBase
    {
        //---------------------------------------------------------------------

        public int Count { get; set; }

        /// <summary>
        /// Copied as given, with no check that Count stays at or below MaxCount.
        /// </summary>
        public int MaxCount { get; set; }

        //---------------------------------------------------------------------

        public static UserSubscriptionCounter CreateFromDataObject(UserSubscriptionCounterDataObject dataObject)
        {
            if (dataObject == null)
                return null;

            return new UserSubscriptionCounter
            {
                Id = dataObject.Id,
                RecordState = dataObject.RecordState,

                Count = dataObject.Count,
                MaxCount = dataObject.MaxCount
            };
        }

        public override string ToString()
        {
            // Appends both numbers to the base id and state text.
            return $"{base.ToString()}, {nameof(Count)}: {Count}, {nameof(MaxCount)}: {MaxCount}";
        }
    }
}
