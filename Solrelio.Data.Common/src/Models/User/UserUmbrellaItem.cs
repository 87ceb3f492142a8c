/*
 * Combines up to four subscriptions of one item (rental, trial, shared and web font) with its
 * counter, font, font family and user. Each subscription setter recomputes the Type flags. A bit
 * is set only for a subscription that is non-null and in the Available record state, and the
 * Is...Item properties test those bits. ActiveSubscription and BestSubscription then choose among
 * the rental, trial and shared subscriptions by those flags. The web font subscription has a flag
 * but is never chosen by either.
 */
using Solrelio.API.Common.DataObjects.Users;
using Solrelio.Data.Common.Models.Fonts;

namespace Solrelio.Data.Common.Models.User
{ 
    //-------------------------------------------------------------------------

    public class UserUmbrellaItem : ModelBase
    {
        //---------------------------------------------------------------------

        private UserSubscription _rentalSubscription;
        private UserSubscription _trialSubscription;
        private UserSubscription _sharedSubscription;
        private WebFontSubscription _webFontSubscription;

        //---------------------------------------------------------------------

        public SubscriptionTypes Type { get; private set; }

        //---------------------------------------------------------------------

        public UserSubscription RentalSubscription
        {
            get => _rentalSubscription;
            set
            {
                // The field must be written before UpdateTypeFlags runs, since the flag update
                // reads the subscriptions back through the property getters. The other three
                // setters follow the same order.
                _rentalSubscription = value;
                UpdateTypeFlags();
            }
        }

        public UserSubscription  TrialSubscription
        {
            get => _trialSubscription;
            set
            {
                _trialSubscription = value;
                UpdateTypeFlags();
            }
        }

        public UserSubscription  SharedSubscription
        {
            get => _sharedSubscription;
            set
            {
                _sharedSubscription = value;
                UpdateTypeFlags();
            }
        }

        public WebFontSubscription WebFontSubscription
        {
            get => _webFontSubscription;
            set
            {
                _webFontSubscription = value;
                UpdateTypeFlags();
            }
        }

        public UserSubscriptionCounter Counter { get; set; }

        public Font Font { get; set; }

        public FontFamily FontFamily { get; set; }

        public User User { get; set; }

        //---------------------------------------------------------------------

        public bool IsRentalItem     => (Type & SubscriptionTypes.Rental) == SubscriptionTypes.Rental;
        public bool IsFreeTrialItem  => (Type & SubscriptionTypes.FreeTrial) == SubscriptionTypes.FreeTrial;
        public bool IsSharedItem     => (Type & SubscriptionTypes.Shared) == SubscriptionTypes.Shared;
        public bool IsWebFontItem    => (Type & SubscriptionTypes.Webfont) == SubscriptionTypes.Webfont;

        public bool IsShouldSynchronize => false;

        /// <summary>
        /// Returns the active subscription if there is one. Otherwise it returns the last flagged
        /// one in the order shared, trial, rental, so rental wins over trial and trial over shared.
        /// For example, flagged trial and shared with neither active gives the trial subscription.
        /// It is null when none of the three is flagged.
        /// </summary>
        public UserSubscription BestSubscription
        {
            get
            {
                var activeSubscription = ActiveSubscription;

                if (activeSubscription != null)
                    return activeSubscription;

                UserSubscription bestSubscription = null;

                if (IsSharedItem)
                    bestSubscription = SharedSubscription;

                if (IsFreeTrialItem)
                    bestSubscription = TrialSubscription;

                if (IsRentalItem)
                    bestSubscription = RentalSubscription;

                return bestSubscription;
            }
        }

        /// <summary>
        /// Later checks overwrite earlier ones, so an active rental beats an active trial, which
        /// beats an active shared one. A set flag implies the subscription is non-null, and the
        /// IsActive reads rely on that.
        /// </summary>
        public UserSubscription ActiveSubscription
        {
            get
            {
                UserSubscription activeSubscription = null;

                if (IsSharedItem && SharedSubscription.IsActive)
                    activeSubscription = SharedSubscription;

                if (IsFreeTrialItem && TrialSubscription.IsActive)
                    activeSubscription = TrialSubscription;

                if (IsRentalItem && RentalSubscription.IsActive)
                    activeSubscription = RentalSubscription;

                return activeSubscription;
            }
        }

        //---------------------------------------------------------------------

        public static UserUmbrellaItem CreateFromDataObject(UserUmbrellaItemDataObject dataObject)
        {
            if (dataObject == null)
                return null;

            // The object initializer assigns through the setters, so Type is recomputed after each
            // subscription and the final value reflects all four. A missing nested object gives a
            // null subscription, which leaves its flag clear.
            return new UserUmbrellaItem
            {
                Id = dataObject.Id,
                RecordState = dataObject.RecordState,

                RentalSubscription = UserSubscription.CreateFromDataObject(SubscriptionTypes.Rental, dataObject.UserSubscription),
                TrialSubscription = UserSubscription.CreateFromDataObject(SubscriptionTypes.FreeTrial, dataObject.TrialUserSubscription),
                SharedSubscription = UserSubscription.CreateFromDataObject(SubscriptionTypes.Shared, dataObject.SharedUserSubscription),
                WebFontSubscription = WebFontSubscription.CreateFromDataObject(SubscriptionTypes.Webfont,  dataObject.WebFontSubscription),

                Counter = UserSubscriptionCounter.CreateFromDataObject(dataObject.UserSubscriptionCounter),
                Font = Font.CreateFromDataObject(dataObject.Font),
                FontFamily = FontFamily.CreateFromDataObject(dataObject.FontFamily),
                User = User.CreateFromDataObject(dataObject.User)
            };
        }

        /// <summary>
        /// Rebuilds Type from None rather than toggling bits, so replacing a subscription with null
        /// or with a non-Available record state removes its flag. For example, an available rental
        /// and a deleted trial give Type Rental only.
        /// </summary>
        private void UpdateTypeFlags()
        {
            var type = SubscriptionTypes.None;

            // Comparing with true turns a null subscription into false.
            if (RentalSubscription?.IsAvailable == true)
                type |= SubscriptionTypes.Rental;

            if (TrialSubscription?.IsAvailable == true)
                type |= SubscriptionTypes.FreeTrial;

            if (SharedSubscription?.IsAvailable == true)
                type |= SubscriptionTypes.Shared;

            if (WebFontSubscription?.IsAvailable == true)
                type |= SubscriptionTypes.Webfont;

            Type = type;
        }

        public override string ToString()
        {
            // A Flags enum prints its set names in value order, so rental plus trial prints
            // "FreeTrial, Rental".
            return $"{base.ToString()}, " + 
                   $"{nameof(Type)}: {Type}, " +
                   $"{nameof(Counter)}: {Counter}, {nameof(Font)}: {Font}, {nameof(FontFamily)}: {FontFamily}";
        }
    }
}
