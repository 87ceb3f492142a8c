/*
 * View-model message with the new login state and the reason for the change; the detail view model
 * reacts to it by recomputing its follow buttons.
 */
using Belvodex.MVVM.Messages;
using Solrelio.Auth;

namespace Solrelio.UI.Pages.Messages
{
	public class LoginStateChangedMessage : IViewModelMessage
	{
		public bool IsLoggedIn { get; }
		public LoginStateChangeReason StateChangeReason { get; }

		public LoginStateChangedMessage(bool isLoggedIn, LoginStateChangeReason changeReason)
		{
			this.IsLoggedIn = isLoggedIn;
			this.StateChangeReason = changeReason;
		}
	}
}
