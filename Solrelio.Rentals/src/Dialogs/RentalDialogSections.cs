/*
 * Bit flags naming rental dialog sections; each member is a distinct power of two, so values
 * combine with bitwise OR.
 */
using System;

namespace Solrelio.Rentals.Dialogs
{
    [Flags]
    public enum RentalDialogSections
    {
        None = 0,

        AllStylesSelection = 1,
        
        ContentSection = 2,
        ShareThisRental = 4,
        AutoRenewSwitch = 8,
      
        ModalContentText = 16,
        AutoUpgradeSwitch = 32,
        ShareWithBox = 64,
        ShareEmailsList = 128,
    }
}
