/*
 * Builds the view model for one ContentPages value, returned as IMvvmViewModel.
 */
using Belvodex.MVVM.Core;
using Solrelio.UI.Common;

namespace Solrelio.UI.Pages
{
	public interface IContentPageViewModelFactory
	{
		IMvvmViewModel CreateContentPageViewModel(ContentPages contentPage);
	}
}
