/*
 * Hands out content page view models. The factory is resolved once from the container, each
 * request creates a page through it, and a page that accepts configuration is configured before it
 * is returned.
 */
using Belvodex.MVVM.Core;
using Solrelio.UI.Common;
using SimpleInjector;

namespace Solrelio.UI.Pages
{
	public class ContentPageViewModelProvider
	{
		private readonly IContentPageViewModelFactory _viewModelFactory;

		public ContentPageViewModelProvider(Container container)
		{
			_viewModelFactory = container.GetInstance<IContentPageViewModelFactory>();
		}

		public IMvvmViewModel GetContentPageViewModel(ContentPages contentPage, object configuration = null)
		{
			var vm = RetrieveContentPageViewModel(contentPage);

			if (vm is IConfigurableContentPage vmc)
			{
				// A null configuration is still passed on. It resets IsConfigured but keeps any
				// stored Configuration.
				vmc.ConfigureContentPage(configuration);
			}

			return vm;
		}

		private IMvvmViewModel RetrieveContentPageViewModel(ContentPages contentPage)
		{
			return _viewModelFactory.CreateContentPageViewModel(contentPage);
		}
	}
}
