namespace Solrelio.UI.Common.Components
{
    public enum AccessoryViewButtonStyle
    {
        HidingAccessoryView=0,
        HiddenAccessoryView,
        VisibleAccessoryView,
    }

    public enum ActionTypes
    {
        /// <summary>
        /// Values number implicitly from 0, so new members belong at the end to keep existing
        /// numbers stable.
        /// </summary>
        Default =0,
        FreeTrial,
        RentalWithWebfont,
        RentalDesktopOnly,
        Download,
        /// <summary>
        /// A rental not yet confirmed; shown with the desktop-only rental style.
        /// </summary>
        RentalPending
    }

    public enum ExpiringCounterTypes
    {
        FreeTrial = 0,
        RentalWithWebfont,
        RentalDesktopOnly,
        Shared,
        /// <summary>
        /// No counter: the state of a panel before a subscription sets a type.
        /// </summary>
        NoExpiring
    }

    public enum FontAccessoryPanelMode
    {
        /// <summary>
        /// None is 0, so an unset or default-initialised mode means no panel.
        /// </summary>
        None = 0,
        ExpandedMain,
        ExpiringMain,
        DefaultSideAndDefaultMain,
        ExpiringSideAndDefaultMain
    }
}
