/*
 * View model behind WebViewPage. On its first configured activation it builds a navigation target
 * from the configured URL, adds an X-Token header when the auth session is logged in, and takes
 * the page kind and breadcrumb title from the configuration. Back and forward interception is
 * forwarded to the view as "history.*" control messages, which WebViewPage answers. Links in the
 * app's own protocol become a HandleSolrelioProtocolRequestUriMessage posted to other view models.
 */
using System;
using System.Windows.Input;
using Belvodex.Gettext.Utilities;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Messages;
using Belvodex.MVVM.Wpf;
using Solrelio.Auth;
using Solrelio.UI.Common;
using Solrelio.UI.Components.Controls;
using System.Windows;
using log4net;
using Solrelio.UI.Pages.Messages;

namespace Solrelio.UI.Pages.Common
{
    [WpfView(typeof (WebViewPage))]
    public sealed class WebViewViewModel : ContentPageViewModelBase<WebViewPageConfiguration>, IHistoryAwareInterceptor
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(WebViewViewModel));
        private readonly IAuthSession _authSession;

        /// <summary>
        /// Stays WebView until a configuration supplies its own page kind, so this view model can
        /// stand in for other content pages.
        /// </summary>
        private ContentPages _contentPage = ContentPages.WebView;

        private WebBrowserNavTarget _navigationTarget;
        public WebBrowserNavTarget NavigationTarget
        {
            get { return _navigationTarget; }
            private set
            {
                this._navigationTarget = value;
                RaiseNotifyPropertyChanged("NavigationTarget");
            }
        }

        /// <summary>
        /// A static array, so "Web View" is translated once, when the type is first initialized,
        /// and the same array is shared by all instances.
        /// </summary>
        private static readonly Tuple<ICommand, string>[] DefaultBreadcrumbs =
        {
            new Tuple<ICommand, string>(null, Translator.Translate("Web View")),
        };

        private Tuple<ICommand, string>[] _breadcrumbs = DefaultBreadcrumbs;
        public override Tuple<ICommand, string>[] Breadcrumbs => _breadcrumbs;

        public override ContentPages ContentPage => this._contentPage;
        
        public WebViewViewModel(IAuthSession authSession)
        {
            this._authSession = authSession;
        }

        public bool CanInterceptHistoryBack
        {
            // WebViewPage returns false for any message it does not recognize, so this reads false
            // unless the view is a WebViewPage whose browser can go back.
            get { return this.SendControlMessage("history.canBack", null, true); }
        }

        public bool CanInterceptHistoryForward
        {
            get { return this.SendControlMessage("history.canForward", null, true); }
        }

        public bool InterceptHistoryBack()
        {
            // Returns the browser control's result for the move, as relayed by WebViewPage.
            return this.SendControlMessage("history.back", null, true);
        }

        public bool InterceptHistoryForward()
        {
            return this.SendControlMessage("history.forward", null, true);
        }
        
        protected override void ActivateContentPageWithConfiguration(WebViewPageConfiguration configuration)
        {
            // Only the first configuration takes effect. While IsConfigured is true, later
            // activations keep the current URL, header and breadcrumbs.
            if (this.IsConfigured)
                return;

            this._contentPage = configuration.ContentPage;
            
            var navTarget = new WebBrowserNavTarget(configuration.AddressUrl);
            if (this._authSession.IsLoggedIn)
            {
                // The token is read once, at activation, and sent as a raw header line. For
                // example, a token "abc" gives "X-Token: abc".
                navTarget.AdditionalHeaders.Add("X-Token: " + this._authSession.AccessToken);
            }

            // Without a title the default "Web View" breadcrumb is shown.
            if (configuration.Title != null)
            {
                this._breadcrumbs = new[]
                {
                    new Tuple<ICommand, string>(null, configuration.Title)
                };
            }
            else
            {
                this._breadcrumbs = DefaultBreadcrumbs;
            }

            // Assigned last, after the header and breadcrumbs are in place, so the change
            // notification hands the view a fully built target.
            this.NavigationTarget = navTarget;
        }

        public ICommand SolrelioProtocolCommand
        {
            get
            {
                // A new command object is created on every read of the property.
                return new DelegatingCommand<Uri>(this.SolrelioProtocolCommand_ExecuteAction);
            }
        }

        private void SolrelioProtocolCommand_ExecuteAction(Uri uri)
        {
            // A null Uri is ignored, and no message is posted.
            if (uri != null)
            {
                base.PostViewModelMessage(new HandleSolrelioProtocolRequestUriMessage(uri));
            }
        }
    }
}
