using System;
using System.Windows.Input;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Messages;
using Solrelio.UI.Common.Messages;
// ReSharper disable UnusedMember.Global

namespace Solrelio.UI.Common
{

    /// <summary>
    /// The solrelio view model extensions.
    /// </summary>
    public static class SolrelioViewModelExtensions
    {

        /// <summary>
        /// Creates the show content page command.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <param name="contentPage">Content page to show.</param>
        /// <param name="configuration">Optional message configuration.</param>
        /// <returns>
        /// A command object.
        /// </returns>
        public static ICommand CreateShowContentPageCommand(this MessageAwareViewModelBase viewModel, ContentPages contentPage, object configuration = null)
        {
            // Create the command and return it
            return new DelegatingCommand<object>(p => viewModel.PostViewModelMessage(CreateShowContentPageMessage(viewModel, contentPage, p ?? configuration)));
        }

        /// <summary>
        /// Creates the show content page command.
        /// </summary>
        /// <typeparam name="T">Configuration type</typeparam>
        /// <param name="viewModel">The view model.</param>
        /// <param name="contentPage">Content page to show.</param>
        /// <param name="configurationFactory">Configuration factory.</param>
        /// <returns>
        /// A command object.
        /// </returns>
        public static ICommand CreateShowContentPageCommand<T>(this MessageAwareViewModelBase viewModel, ContentPages contentPage,
            Func<object, T> configurationFactory)
        {
            // Create the command and return it
            return new DelegatingCommand<object>(p => viewModel.PostViewModelMessage(CreateShowContentPageMessage(viewModel, contentPage, configurationFactory(p))));
        }

        /// <summary>
        /// Creates the navigate to url command.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <returns>
        /// A command object.
        /// </returns>
        public static ICommand CreateNavigateToUrlCommand(this MessageAwareViewModelBase viewModel)
        {
            // Create the command and return it
            return new DelegatingCommand<string>(urlString => System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(urlString)));
        }

        /// <summary>
        /// Creates a content page show message.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <param name="contentPage">The content page.</param>
        /// <param name="configuration">Optional configuration parameter.</param>
        /// <returns>A <see cref="IViewModelMessage" />.</returns>
        public static IViewModelMessage CreateShowContentPageMessage(this MvvmViewModelBase viewModel, ContentPages contentPage, object configuration = null)
        {
            // The third argument is always false for messages built here; the view model itself is
            // not used, only the page and configuration.
            return new ShowContentPageMessage(contentPage, configuration, false);
        }

    }

}
