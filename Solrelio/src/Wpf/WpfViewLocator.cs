/*
 * Resolves view instances for the MVVM view locator from the SimpleInjector container, so each
 * view is created with the lifestyle it was registered with.
 */
using System;
using Belvodex.MVVM.Wpf;
using SimpleInjector;

namespace Solrelio.Wpf
{
    public class WpfViewLocator : WpfViewLocatorBase
    {
        private readonly Container _container;

        public WpfViewLocator(Container container)
        {
            _container = container;
        }

        protected override object GetViewInstanceForViewType(Type viewType)
        {
            return _container.GetInstance(viewType);
        }
    }
}
