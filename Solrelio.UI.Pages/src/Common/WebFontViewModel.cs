/*
 * Holds the bindable display state of one rented web font. CreateFromUmbrellaItem copies the
 * values from a user item's web-font subscription and font, and views then read those raw values
 * plus properties derived from them. Derived properties have no storage or events of their own, so
 * each setter raises change notifications for its own name and for every derived name that reads
 * it. Time-based values are recomputed from the clock on every read, so they only refresh in a
 * view when UpdateExpirationCounters or a setter raises their names. UpdateWithMetaInfo fills in
 * the next-tier text once meta info arrives.
 */
using System;
using System.Windows.Input;
using Belvodex.Commons.Data;
using Belvodex.Gettext.Utilities;
using Belvodex.MVVM.Core;
using Solrelio.API.Common.DataObjects.Fonts;
using Solrelio.API.Common.DataObjects.Users;
using Solrelio.Data.Common.Models;
using Solrelio.Data.Common.Models.Fonts;
using Solrelio.Data.Common.Models.User;
using Solrelio.Support.UserInterface;

namespace Solrelio.UI.Pages.Common
{
    /// <summary>
    /// One rented web font with its page-view allowance, rental period and auto-upgrade options.
    /// </summary>
    public sealed class WebFontViewModel : AbstractViewModel
    {
        private string _fontName;
        private string _webFontImageUri;
        private bool _isActive;
        private bool _isSelected;
        private bool _isFreeTrial;
        private bool _isAutoUpgrade;
        private bool _isPaidInFull;
        private bool _isMetaInfoLoaded;
        private int _remainingPageViews;
        private int _maxPageViews;
        private DateTime _createdTime;
        private DateTime _startedTime;
        private DateTime _expiresTime;
        private ICommand _startAutoUpgradeCommand;
        private ICommand _stopAutoUpgradeCommand;
        private ICommand _removeCommand;
        /// <summary>
        /// Read only while IsMetaInfoLoaded is true; until then the getter shows the loading text
        /// instead.
        /// </summary>
        private string _metaNextAvailableTier;
        private bool _isCommandProcessing;
        
        /// <summary>
        /// The identifiers are plain auto-properties, so changing them after binding raises no
        /// change event.
        /// </summary>
        public string UmbrellaItemId { get; set; }

        public string SubscriptionId { get; set; }
        
        public string FontFamilyId { get; set; }

        public string FontId { get; set; }

        public string FontName
        {
            get { return _fontName; }
            set
            {
                _fontName = value;
                RaiseNotifyPropertyChanged("FontName");
            }
        }

        /// <summary>
        /// The factory fills this from DpiUtilities.GetOptimalImageUri with the font's normal and
        /// retina image.
        /// </summary>
        public string WebFontImageUri
        {
            get { return _webFontImageUri; }
            set
            {
                _webFontImageUri = value;
                RaiseNotifyPropertyChanged("WebFontImageUri");
            }
        }

        /// <summary>
        /// Setters raise change events for the derived properties that read them; add to these
        /// lists when adding a dependent property.
        /// </summary>
        public bool IsActive
        {
            get { return this._isActive; }
            set
            {
                this._isActive = value;
                RaiseNotifyPropertyChanged("IsActive");
                // IsRentalAvailable, IsUpgradeAvailable and IsOptionStartAutoUpgradeAvailable,
                // which reads IsUpgradeAvailable, all depend on IsActive.
                RaiseNotifyPropertyChanged("IsRentalAvailable");
                RaiseNotifyPropertyChanged("IsUpgradeAvailable");
                RaiseNotifyPropertyChanged("IsOptionStartAutoUpgradeAvailable");
            }
        }
        
        public bool IsSelected
        {
            get { return this._isSelected; }
            set
            {
                // A font that is not active can never be selected, so set IsActive before
                // IsSelected.
                this._isSelected = value && this.IsActive;
                // This is raised even when a requested true was dropped, so a bound check box is
                // pushed back to false.
                RaiseNotifyPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Picks the minute-based text in RemainingTimeToExpirationInfo instead of the general time
        /// format.
        /// </summary>
        public bool IsFreeTrial
        {
            get { return this._isFreeTrial; }
            set
            {
                this._isFreeTrial = value;
                RaiseNotifyPropertyChanged("IsFreeTrial");
            }
        }

        public bool IsAutoUpgrade
        {
            get { return this._isAutoUpgrade; }
            set
            {
                this._isAutoUpgrade = value;
                // IsAutoUpgrade feeds IsUpgradeAvailable, the start and stop options and
                // IsOptionRemoveAvailable, so each of them is raised again below.
                RaiseNotifyPropertyChanged("IsAutoUpgrade");
                RaiseNotifyPropertyChanged("IsUpgradeAvailable");
                RaiseNotifyPropertyChanged("IsOptionRemoveAvailable");
                RaiseNotifyPropertyChanged("IsOptionStartAutoUpgradeAvailable");
                RaiseNotifyPropertyChanged("IsOptionStopAutoUpgradeAvailable");
            }
        }
        
        public bool IsPaidInFull
        {
            get { return this._isPaidInFull; }
            set
            {
                // No derived property here reads this value, so only its own name is raised.
                this._isPaidInFull = value;
                RaiseNotifyPropertyChanged("IsPaidInFull");
            }
        }

        public bool IsRentalAvailable
        {
            // This is the exact negation of IsActive, so it is false for every active rental.
            get { return !this.IsActive; }
        }

        public bool IsUpgradeAvailable
        {
            // True only for an active font with auto-upgrade off. An inactive font or one that is
            // already auto-upgrading gives false.
            get { return this.IsActive && !this.IsAutoUpgrade; }
        }

        public bool IsMetaInfoLoaded
        {
            get { return this._isMetaInfoLoaded; }
            set
            {
                this._isMetaInfoLoaded = value;
                RaiseNotifyPropertyChanged("IsMetaInfoLoaded");
            }
        }
        
        public int RemainingPageViews
        {
            get { return _remainingPageViews; }
            set
            {
                _remainingPageViews = value;
                RaiseNotifyPropertyChanged("RemainingPageViews");
                // UsedPageViews, PageViewsInfo and IsPageViewsAvailable all read the remaining
                // count.
                RaiseNotifyPropertyChanged("UsedPageViews");
                RaiseNotifyPropertyChanged("PageViewsInfo");
                RaiseNotifyPropertyChanged("IsPageViewsAvailable");
            }
        }

        public int MaxPageViews
        {
            get { return _maxPageViews; }
            set
            {
                _maxPageViews = value;
                RaiseNotifyPropertyChanged("MaxPageViews");
                // IsPageViewsAvailable is not raised here because it reads only the remaining
                // count.
                RaiseNotifyPropertyChanged("UsedPageViews");
                RaiseNotifyPropertyChanged("PageViewsInfo");
            }
        }
        
        /// <summary>
        /// Max minus remaining, for example 10,000 max and 2,500 remaining gives 7,500 used.
        /// </summary>
        public int UsedPageViews
        {
            // Nothing clamps this value, so a remaining count above the maximum gives a negative
            // result. For example, 100 max and 150 remaining gives -50.
            get { return MaxPageViews - RemainingPageViews; }
        }
        
        /// <summary>
        /// N0 adds group separators, for example "7,500 of 10,000 pageviews".
        /// </summary>
        public string PageViewsInfo
        {
            get
            {
                // Reads UsedPageViews and MaxPageViews, which is why both page-view setters raise
                // PageViewsInfo.
                return Translator.TranslateFormat("{0:N0} of {1:N0} pageviews", this.UsedPageViews, this.MaxPageViews);
            }
        }
        
        public bool IsPageViewsAvailable
        {
            get
            {
                // A zero or negative remaining count gives false.
                return this.RemainingPageViews > 0;
            }
        }

        public DateTime CreatedTime
        {
            get { return this._createdTime; }
            set
            {
                this._createdTime = value;
                RaiseNotifyPropertyChanged("CreatedTime");
            }
        }

        public DateTime StartedTime
        {
            get { return this._startedTime; }
            set
            {
                this._startedTime = value;
                RaiseNotifyPropertyChanged("StartedTime");
                // The period length and its elapsed part depend on the start. RemainingTimeSeconds
                // does not read StartedTime, so it is not raised here.
                RaiseNotifyPropertyChanged("TotalTimeSeconds");
                RaiseNotifyPropertyChanged("CurrentTimeSeconds");

            }
        }

        public DateTime ExpiresTime
        {
            get { return this._expiresTime; }
            set
            {
                this._expiresTime = value;
                RaiseNotifyPropertyChanged("ExpiresTime");
                // ExpiresTime feeds every time-derived value, including CounterResetTimeInfo,
                // which wraps RemainingTimeToExpirationInfo.
                RaiseNotifyPropertyChanged("RemainingTimeToExpirationInfo");
                RaiseNotifyPropertyChanged("CounterResetTimeInfo");
                RaiseNotifyPropertyChanged("RemainingTimeSeconds");
                RaiseNotifyPropertyChanged("CurrentTimeSeconds");
                RaiseNotifyPropertyChanged("IsTimeAvailable");
            }
        }
        
        public string RemainingTimeToExpirationInfo
        {
            get
            {
                // Free trials show time left in minutes; paid rentals use the general time format.
                var timeRemaining = this.IsFreeTrial ? DateTimeHelpers.GetTimeRemainingMinutesStringAndValue(this.ExpiresTime) : DateTimeHelpers.GetTimeRemainingStringAndValue(this.ExpiresTime);
                // The helper returns a pair, and its Item1 and Item2 are joined with a space
                // inside a translatable pattern.
                return Translator.TranslateFormat("{0} {1}", timeRemaining.Item1, timeRemaining.Item2);
            }
        }

        public string CounterResetTimeInfo
        {
            // Wraps the remaining-time text, so it changes whenever RemainingTimeToExpirationInfo
            // does.
            get { return Translator.TranslateFormat("Counter resets in {0}", this.RemainingTimeToExpirationInfo); }
        }

        public int TotalTimeSeconds
        {
            // Clamped at zero, so an expiry before the start gives 0, not a negative length.
            get { return Math.Max(0, (int)(this.ExpiresTime - this.StartedTime).TotalSeconds); }
        }

        public int RemainingTimeSeconds
        {
            // Compared with UtcNow, so ExpiresTime is taken as UTC; it drops to 0 once expired.
            get { return Math.Max(0, (int)(this.ExpiresTime - DateTime.UtcNow).TotalSeconds); }
        }

        public int CurrentTimeSeconds
        {
            // Elapsed part of the period, for example 3600 total and 900 remaining gives 2700.
            get { return this.TotalTimeSeconds - this.RemainingTimeSeconds; }

        }

        public bool IsTimeAvailable
        {
            get
            {
                // RemainingTimeSeconds is clamped at zero, so this turns false as soon as the
                // expiry passes.
                return this.RemainingTimeSeconds > 0;
            }
        }

        public string MetaNextAvailableTier
        {
            get
            {
                // Shows a loading text until meta info arrives, even when a tier value is set.
                if (this.IsMetaInfoLoaded)
                    return this._metaNextAvailableTier;
                // The stored tier is kept while this text shows, and it returns once
                // IsMetaInfoLoaded is true and the tier name is raised.
                return Translator.@_("Loading...");
            }
            set
            {
                this._metaNextAvailableTier = value;
                // Raising only this name is enough, because the loaded flag is read inside the
                // getter.
                RaiseNotifyPropertyChanged("MetaNextAvailableTier");
            }
        }

        public bool IsOptionStartAutoUpgradeAvailable
        {
            // This mirrors IsUpgradeAvailable, which is why the IsActive and IsAutoUpgrade setters
            // also raise this name.
            get { return this.IsUpgradeAvailable; }
        }

        public bool IsOptionStopAutoUpgradeAvailable
        {
            // Stop and remove are exclusive: for either value of IsAutoUpgrade, exactly one of the
            // two options is available.
            get { return this.IsAutoUpgrade; }
        }

        public bool IsOptionRemoveAvailable
        {
            get { return !this.IsAutoUpgrade; }
        }

        public ICommand StartAutoUpgradeCommand
        {
            get { return this._startAutoUpgradeCommand; }
            set
            {
                // The command setters raise no change event, so a view that bound earlier keeps
                // the previous command.
                this._startAutoUpgradeCommand = value;
            }
        }

        public ICommand StopAutoUpgradeCommand
        {
            get { return this._stopAutoUpgradeCommand; }
            set
            {
                this._stopAutoUpgradeCommand = value;
            }
        }

        public ICommand RemoveCommand
        {
            get { return this._removeCommand; }
            set
            {
                this._removeCommand = value;
            }
        }

        public bool IsCommandProcessing
        {
            get { return this._isCommandProcessing; }
            set
            {
                // The factory starts this flag at false.
                this._isCommandProcessing = value;
                RaiseNotifyPropertyChanged("IsCommandProcessing");
            }
        }

        /// <summary>
        /// Returns null when the item has no web-font subscription or no font; throws when the
        /// subscription is not of the web-font type.
        /// </summary>
        public static WebFontViewModel CreateFromUmbrellaItem(UserUmbrellaItem umbrellaItem)
        {
            // A null item, a missing subscription or a missing font all end in null, so callers
            // must be ready for a null result.
            if (umbrellaItem?.WebFontSubscription == null || umbrellaItem.Font == null)
                return null;

            var webFontSubscription = umbrellaItem.WebFontSubscription;
            // The font family is optional: without one, FontFamilyId comes out null instead of
            // throwing.
            var font = umbrellaItem.Font;

            // Type is a flag set, so the check passes whenever the Webfont bit is present, even
            // when other bits are set too.
            if ((webFontSubscription.Type & SubscriptionTypes.Webfont) != SubscriptionTypes.Webfont)
                throw new ArgumentException("Must provide a web-font subscription", "webFontSubscription");
            
            // The initializer runs in order: IsActive comes before IsSelected would matter, and
            // ExpiresTime last so derived times use the final start.
            return new WebFontViewModel
            {
                UmbrellaItemId = umbrellaItem.Id,
                SubscriptionId = webFontSubscription.Id,
                FontFamilyId = umbrellaItem.FontFamily?.Id,
                FontId = font.Id,
                FontName = font.Name,
                WebFontImageUri = DpiUtilities.GetOptimalImageUri(font.WebFontImage, font.WebFontImageRetina),
                IsActive = webFontSubscription.IsActive,
                IsFreeTrial = webFontSubscription.IsTrial,
                IsAutoUpgrade = webFontSubscription.IsAutoUpgrade,
                IsPaidInFull = webFontSubscription.IsPaidInFull,
                RemainingPageViews = webFontSubscription.PageViews,
                MaxPageViews = webFontSubscription.MaxPageViews,
                CreatedTime = webFontSubscription.CreatedTime,
                StartedTime = webFontSubscription.StartedTime,
                ExpiresTime = webFontSubscription.ExpiresTime,
                IsMetaInfoLoaded = false,
                IsCommandProcessing = false,
            };
        }

        /// <summary>
        /// Null marks the meta info as not loaded, so the tier goes back to the loading text.
        /// </summary>
        public void UpdateWithMetaInfo(MetaInfoItemDataObject metaInfo)
        {
            if (metaInfo == null)
            {
                this.IsMetaInfoLoaded = false;
                return;
            }
            
            // Loaded is set before the tier, so the tier setter's change event makes bindings read
            // the real value and not the loading text.
            this.IsMetaInfoLoaded = true;
            this.MetaNextAvailableTier = metaInfo.ActionSubtitle;
        }
        
        /// <summary>
        /// Times drift with the clock and raise no events on their own; call this periodically to
        /// refresh bound values.
        /// </summary>
        public void UpdateExpirationCounters()
        {
            // Only clock-dependent names are raised. TotalTimeSeconds is left out because it
            // depends only on the stored start and expiry.
            RaiseNotifyPropertyChanged("CounterResetTimeInfo");
            RaiseNotifyPropertyChanged("RemainingTimeSeconds");
            RaiseNotifyPropertyChanged("CurrentTimeSeconds");
            RaiseNotifyPropertyChanged("RemainingPageViews");
            RaiseNotifyPropertyChanged("RemainingTimeToExpirationInfo");
        }
    }
}
