/*
 * Bit flags for subscription kinds, so one item can carry several at once.
 */
using System;

namespace Solrelio.Data.Common.Models.User
{
    [Flags]
    public enum SubscriptionTypes
    {
        /// <summary>
        /// Zero has no bit, so it cannot be tested with a bitwise AND.
        /// </summary>
        None                = 0x00000000,    // 0

        FreeTrial           = 0x00000001,    // 0b00000001 
        Rental              = 0x00000002,    // 0b00000010
        Shared              = 0x00000004,    // 0b00000100
        Webfont             = 0x00000008,    // 0b00001000
    }
}
