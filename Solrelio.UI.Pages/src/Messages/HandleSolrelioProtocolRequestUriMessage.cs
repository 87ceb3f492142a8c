using System;
using Belvodex.MVVM.Messages;

namespace Solrelio.UI.Pages.Messages
{
	/// <summary>
	/// Carries a request URI for the solrelio protocol to view models; the URI is stored as given,
	/// with no check for null.
	/// </summary>
	public sealed class HandleSolrelioProtocolRequestUriMessage : IViewModelMessage
	{
		#region ~ Properties ~

		public Uri RequestUri { get; }

		#endregion

		#region ~ Constructors ~

		public HandleSolrelioProtocolRequestUriMessage(Uri requestUri)
		{
			this.RequestUri = requestUri;
		}

		#endregion
	}
}
