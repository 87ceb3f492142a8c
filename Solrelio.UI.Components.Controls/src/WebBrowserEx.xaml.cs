using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Solrelio.API.Common;
using Solrelio.Support;
using Microsoft.Web.WebView2.Core;

namespace Solrelio.UI.Components.Controls
{
    /// <summary> A web browser ex. </summary>
    /// <seealso cref="System.Windows.Controls.UserControl"/>
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged"/>
    public partial class WebBrowserEx : UserControl, INotifyPropertyChanged
    {
        /// <summary> True if this object is web browser loading. </summary>
        private bool _isWebBrowserLoading;

        /// <summary> Navigation target property. </summary>
        public static readonly DependencyProperty NavTargetProperty
            = DependencyProperty.Register(nameof(NavTarget), typeof(WebBrowserNavTarget), typeof(WebBrowserEx), new UIPropertyMetadata(null, NavTargetProperty_Changed));

        /// <summary> Solrelio protocol command property. </summary>
        public static readonly DependencyProperty SolrelioProtocolCommandProperty
            = DependencyProperty.Register(nameof(SolrelioProtocolCommand), typeof(ICommand), typeof(WebBrowserEx));

        /// <summary>
        /// The count starts at 0 so navigations wait for core initialization. After the single
        /// release on init it stays at 1, and each navigation takes it and returns it, so
        /// navigations run one at a time.
        /// </summary>
        private readonly SemaphoreSlim _coreWebViewInitSync = new SemaphoreSlim(0);

        /// <summary> Initializes a new instance of the WebBrowserEx class. </summary>
        public WebBrowserEx()
        {
            InitializeComponent();
            // Registered before OnInitialized starts initialization, so the completion cannot be
            // missed.
            this.PART_WebView.CoreWebView2InitializationCompleted += (sender, args) =>
            {
                // On failure the semaphore is never released. Every later navigation then waits
                // ten seconds and is dropped.
                if (!args.IsSuccess)
                    throw args.InitializationException;

                var coreWebView = (sender as Microsoft.Web.WebView2.Wpf.WebView2)?.CoreWebView2;
                if (coreWebView != null)
                    coreWebView.NewWindowRequested += (innerSender, innerArgs) =>
                        {
                            // A window requested by the page opens in this same core view instead
                            // of a separate window.
                            innerArgs.NewWindow = innerSender as CoreWebView2;
                        };

                _coreWebViewInitSync.Release();
            }; 
        }

        /// <summary> Raises the initialized event. </summary>
        /// <remarks>
        /// Usually it all happens asynchronously in the ctor... but now for some reason it doesn't!
        /// Hence this horrible hack to force it.
        /// </remarks>
        /// <param name="e"> Event information to send to registered event handlers. </param>
        protected override async void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // A null first argument uses the installed WebView2 runtime. The second argument sets
            // the user data folder.
            var env = await CoreWebView2Environment.CreateAsync(null, ApplicationContext.SharedContext.WebViewTempFolder).ConfigureAwait(true);
            await this.PART_WebView.EnsureCoreWebView2Async(env).ConfigureAwait(true);
        }

        private static async void NavTargetProperty_Changed(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            // Setting NavTarget to null, or to a value of another type, does nothing.
            if (dependencyObject is WebBrowserEx webBrowserEx && eventArgs.NewValue is WebBrowserNavTarget navTarget)
            {
                Stream postDataStream = null;
                var isInitialized = false;

                try
                {
                    // Without a core web view within ten seconds the target is dropped, and the
                    // semaphore, not acquired, is not released.
                    isInitialized = await webBrowserEx._coreWebViewInitSync.WaitAsync(TimeSpan.FromSeconds(10)).ConfigureAwait(true);
                    if (!isInitialized)
                        return;

                    // Build the request
                    var coreWebView2 = webBrowserEx.PART_WebView.CoreWebView2;
                    string method = "GET";
                    if (navTarget.PostData != null)
                    {
                        postDataStream = new MemoryStream(navTarget.PostData, false);
                        method = "POST";
                    }

                    // Extra headers go in as one string joined by CRLF; an empty list gives an
                    // empty string. POST is used only when PostData is not null.
                    var request = coreWebView2.Environment.CreateWebResourceRequest(navTarget.Url.AbsoluteUri, method, postDataStream, navTarget.AdditionalHeadersComposite);

                    // Navigate synchronously - the underlying WebView2 infra makes this behave async
                    coreWebView2.NavigateWithWebResourceRequest(request);
                }
                finally
                {
                    postDataStream?.Dispose();
                    // The release happens only if the wait succeeded, which keeps the count at 1.
                    if (isInitialized)
                        webBrowserEx._coreWebViewInitSync.Release(1);
                }
            }
        }

        /// <summary> Gets or sets target for the navigation. </summary>
        /// <value> Target for the navigation. </value>
        public WebBrowserNavTarget NavTarget
        {
            get => (WebBrowserNavTarget)this.GetValue(NavTargetProperty);
            set => this.SetValue(NavTargetProperty, value);
        }

        /// <summary> Gets or sets the solrelio protocol command. </summary>
        /// <value> The solrelio protocol command. </value>
        public ICommand SolrelioProtocolCommand
        {
            get => (ICommand)this.GetValue(SolrelioProtocolCommandProperty);
            set => this.SetValue(SolrelioProtocolCommandProperty, value);
        }

        /// <summary> Gets or sets a value indicating whether this object is web browser loading. </summary>
        /// <value> True if this object is web browser loading, false if not. </value>
        public bool IsWebBrowserLoading
        {
            get => _isWebBrowserLoading;
            set
            {
                _isWebBrowserLoading = value;
                RaiseNotifyPropertyChanged();
            }
        }

        /// <summary> Gets a value indicating whether this object can history back. </summary>
        /// <value> True if this object can history back, false if not. </value>
        public bool CanHistoryBack => PART_WebView.CanGoBack;

        /// <summary> Gets a value indicating whether this object can history forward. </summary>
        /// <value> True if this object can history forward, false if not. </value>
        public bool CanHistoryForward => PART_WebView.CanGoForward;

        /// <summary> Event queue for all listeners interested in PropertyChanged events. </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary> History back. </summary>
        /// <returns> True if it succeeds, false if it fails. </returns>
        public bool HistoryBack()
        {
            // Returns false and does not navigate when there is no history to go back to.
            if (!CanHistoryBack)
                return false;

            PART_WebView.GoBack();
            return true;
        }

        /// <summary> History forward. </summary>
        /// <returns> True if it succeeds, false if it fails. </returns>
        public bool HistoryForward()
        {
            if (!CanHistoryForward)
                return false;

            PART_WebView.GoForward();
            return true;
        }

        /// <summary> Event handler. Called by PART_WebView for navigation starting events. </summary>
        /// <param name="sender"> Source of the event. </param>
        /// <param name="e"> Event information to send to registered event handlers. </param>
        private void PART_WebBrowser_OnNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            // URIs that are not absolute pass through uncancelled, and the loading flag is left
            // unchanged.
            if (!Uri.TryCreate(e.Uri, UriKind.Absolute, out var targetUrl))
                return;

            // Uri.Scheme is normalised to lower case, so "SOLRELIO:" also matches. These links go
            // to the command and never load in the view.
            if (targetUrl.Scheme == "solrelio")
            {
                this.SolrelioProtocolCommand?.Execute(targetUrl);
                e.Cancel = true;
            }
            else if ((targetUrl.Scheme == Uri.UriSchemeHttp || targetUrl.Scheme == Uri.UriSchemeHttps) && targetUrl.Query.Contains("external-browser=1"))
            {
                Process.Start(targetUrl.AbsoluteUri);
                e.Cancel = true;
            }
            else
            {
                this.IsWebBrowserLoading = true;
            }
        }

        private async void PART_WebView_OnNavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            try
            {
                // The script that blocks the context menu runs only on pages that
                // SolrelioUrlBuilder recognises.
                if (sender is Microsoft.Web.WebView2.Wpf.WebView2 webView2 && SolrelioUrlBuilder.IsSolrelioUrl(webView2.Source.AbsoluteUri))
                    await webView2.ExecuteScriptAsync("eval('$(document).contextmenu(function() { return false; })');").ConfigureAwait(true);
            }
            finally
            {
                // Runs even if the script throws, so the loading flag never stays set after a
                // completed navigation.
                this.IsWebBrowserLoading = false;
            }
        }

        /// <summary> Raises the notify property changed event. </summary>
        /// <param name="propertyName"> (Optional) Name of the property. </param>
        private void RaiseNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary> A web browser navigation target. </summary>
    public sealed class WebBrowserNavTarget
    {
        /// <summary> Gets or sets the uniform resource locator. </summary>
        /// <value> The uniform resource locator. </value>
        public Uri Url { get; set; }

        /// <summary> Gets or sets Name of the target. </summary>
        /// <value> Name of the target. </value>
        public string TargetName { get; set; }

        /// <summary> Gets or sets Information describing the post. </summary>
        /// <value> Information describing the post. </value>
        public byte[] PostData { get; set; }

        /// <summary> Gets or sets the additional headers. </summary>
        /// <value> The additional headers. </value>
        public List<string> AdditionalHeaders { get; set; } = new List<string>();

        /// <summary> Gets the additional headers composite. </summary>
        /// <value> The additional headers composite. </value>
        public string AdditionalHeadersComposite => string.Join("\r\n", this.AdditionalHeaders);

        /// <summary> Initializes a new instance of the WebBrowserNavTarget class. </summary>
        /// <param name="urlString"> URL of the document. </param>
        /// <param name="targetName"> Name of the target. </param>
        /// <param name="postData"> Information describing the post. </param>
        public WebBrowserNavTarget(string urlString, string targetName = null, byte[] postData = null)
            : this(new Uri(urlString), targetName, postData)
        {
        }

        /// <summary> Initializes a new instance of the WebBrowserNavTarget class. </summary>
        /// <param name="url"> URL of the document. </param>
        /// <param name="targetName"> Name of the target. </param>
        /// <param name="postData"> Information describing the post. </param>
        public WebBrowserNavTarget(Uri url, string targetName = null, byte[] postData = null)
        {
            // A string URL is parsed by the other constructor; a relative or malformed string
            // throws there, before this runs.
            this.Url = url;
            this.TargetName = targetName;
            this.PostData = postData;
        }
    }
}
