/*
 * Registers a view and its view model with a SimpleInjector container in one call, choosing a
 * singleton or transient lifestyle for each; by default the view is a singleton and the view model
 * is created anew on every resolve.
 */
using System.Windows.Controls;
using Belvodex.MVVM.Core;
using SimpleInjector;

namespace Solrelio
{
    public static class ContainerExtensions
    {
        public static void RegisterViewAndViewModel<TView, TViewModel>(
            this Container container,
            bool singletonViewModel = false,
            bool singletonView = true)
            where TView : ContentControl
            where TViewModel : class, IMvvmViewModel
        {
            if (singletonView)
                container.RegisterSingleton<TView>();
            else
                container.Register<TView>();

            if (singletonViewModel)
                container.RegisterSingleton<TViewModel>();
            else
                container.Register<TViewModel>();
        }
    }
}
