using System;
using System.Windows.Controls;

namespace Belvodex.MVVM.Wpf
{
    using Core;

    /// <summary>
    /// Resolves and caches a WPF view per view model; derived classes only decide how to construct
    /// a view for a type.
    /// </summary>
    public abstract class WpfViewLocatorBase : IMvvmViewLocator
    {
        public object Locate(IMvvmViewModel viewModel)
        {
            // A view model that already has a view keeps it; the attribute is consulted only on
            // first lookup.
            if (viewModel.View != null)
            {
                // A view shared by view models of one type may show a newer one meanwhile (history
                // back), so it is bound to this view model again.
                if (viewModel.View is ContentControl sharedView)
                {
                    sharedView.DataContext = viewModel;
                }

                return viewModel.View;
            }

            var type = viewModel.GetWpfViewType();

            if (type != null)
            {
                var instance = GetViewInstanceForViewType(type) as ContentControl;

                if (instance != null)
                {
                    // Clear previous data context
                    if (viewModel.View is ContentControl view && view != instance)
                    {
                        view.DataContext = null;
                    }

                    instance.DataContext = viewModel;
                    viewModel.View = instance;
                }

                // A view that is not a ContentControl yields null, and the view model's View stays
                // unset.
                return instance;
            }

            return null;
        }

        public T Locate<T>(IMvvmViewModel viewModel) where T : class
        {
            return Locate(viewModel) as T;
        }

        protected abstract object GetViewInstanceForViewType(Type viewType);
    }
}
