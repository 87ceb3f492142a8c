/*
 * Code-behind for the web view page. It answers string control messages from its view model by
 * forwarding browser history checks and moves to the PART_WebBrowserEx control declared in its
 * markup.
 */
using System.Windows.Controls;
using Belvodex.MVVM.Core;

namespace Solrelio.UI.Pages.Common
{
    public partial class WebViewPage : UserControl, IMvvmControlMessageAware
    {
        public WebViewPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles the <see cref="IMvvmControlMessageAware"/> control messages.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns>Whether the message was understood/handled.</returns>
        public bool HandleControlMessage(string message, object parameter = null)
        {
            // The two "can" messages report a state and change nothing, while "history.back" and
            // "history.forward" return whatever the browser control reports for the move.
            switch (message)
            {
                case "history.back":
                    return this.PART_WebBrowserEx.HistoryBack();
                case "history.canBack":
                    return this.PART_WebBrowserEx.CanHistoryBack;
                case "history.forward":
                    return this.PART_WebBrowserEx.HistoryForward();
                case "history.canForward":
                    return this.PART_WebBrowserEx.CanHistoryForward;
            }

            // An unknown message gives false, so the sender cannot tell "not understood" apart
            // from "cannot go".
            return false;
        }
    }
}
