/*
 * Gives every model an Id and an integer record state. Its flags are derived by comparing that
 * state against the RecordStates values.
 */
using Solrelio.API.Common.Collections;
using ServiceStack.DataAnnotations;

namespace Solrelio.Data.Common.Models
{
    public class ModelBase : IIdentifiedCollectionItem
    {
        //-------------------------------------------------------------------------

        public enum RecordStates
        {
            Available   = 0,
            Deleted     = 1,
            Hidden      = 2,
        }

        //---------------------------------------------------------------------

        public string Id { get; set; }

        /// <summary>
        /// Stored as an int, so a value outside 0 to 2 makes all three flags false.
        /// </summary>
        public int RecordState { get; set; }

        //---------------------------------------------------------------------

        [Ignore]
        public bool IsAvailable => RecordState == (int) RecordStates.Available;

        [Ignore]
        public bool IsDeleted => RecordState == (int) RecordStates.Deleted;

        [Ignore]
        public bool IsHidden => RecordState == (int) RecordStates.Hidden;

        //---------------------------------------------------------------------

        public override string ToString()
        {
            // Prints Id and two of the flags; subclasses append their own fields after this text.
            return $"{nameof(Id)}: {Id}, {nameof(IsDeleted)}: {IsDeleted}, {nameof(IsHidden)}: {IsHidden}";
        }
    }
}
