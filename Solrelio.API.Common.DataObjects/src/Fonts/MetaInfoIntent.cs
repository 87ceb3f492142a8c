/*
 * Lists what a meta-info item is meant for. The tens digit picks the area: 1 for rental, 2 for
 * trial and 3 for web fonts. A last digit of 0 means an overview, and a higher last digit means a
 * modal. For example, 31 is the web-font modal.
 */
namespace Solrelio.API.Common.DataObjects.Fonts
{
    public enum MetaInfoIntent
    {
        None =                               0,
        OverviewRental =                     10,
        OverviewTrial =                      20,
        OverviewWebFont =                    30,
        ModalRental =                        11,
        ModalRemoveSharing =                 12,
        ModalAddSharing =                    13,
        ModalTrial =                         21,
        ModalWebfont =                       31,
        ModalWebfontUpgrade =                32,
        ModalWebfontStartAutoUpgrade =       33,
        ModalWebfontStopAutoUpgrade =        34
    }
}
