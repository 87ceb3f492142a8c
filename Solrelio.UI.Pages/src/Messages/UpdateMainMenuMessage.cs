/*
 * View-model message that carries the content page now shown and an optional menu item id, which
 * stays null when not given.
 */
using Belvodex.MVVM.Messages;
using Solrelio.UI.Common;

namespace Solrelio.UI.Pages.Messages
{
	public class UpdateMainMenuMessage : IViewModelMessage
	{
		#region ~ Properties ~

		public ContentPages CurrentContentPage { get; }
		public string MenuItemId { get; }

		#endregion

		#region ~ Constructors ~

		public UpdateMainMenuMessage(ContentPages currentContentPage, string menuItemId = null)
		{
			this.CurrentContentPage = currentContentPage;
			this.MenuItemId = menuItemId;
		}

		#endregion
	}
}
