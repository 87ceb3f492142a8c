/*
 * Event data holding the reason for a login state change; the reason is set once at construction
 * and cannot change.
 */
using System;

namespace Solrelio.Auth
{
    public class LoginStateChangeEventArgs : EventArgs
    {
        #region Public Properties
        
        public LoginStateChangeReason StateChangeReason { get; }

        #endregion

        #region Constructors
        public LoginStateChangeEventArgs(LoginStateChangeReason reason)
        {
            StateChangeReason = reason;
        }
        #endregion
    }
}
