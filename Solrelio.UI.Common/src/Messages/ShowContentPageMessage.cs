/*
 * Message requesting that a content page be shown, with an optional configuration object and a
 * clear-history flag. All three values are fixed at construction, and the optional ones default to
 * null and false.
 */
using Belvodex.MVVM.Messages;

namespace Solrelio.UI.Common.Messages
{
    public class ShowContentPageMessage : IViewModelMessage
    {
        public ContentPages ContentPage { private set; get; }
        public object Configuration { private set; get; }

        public bool ClearHistory { private set; get; }

        public ShowContentPageMessage(ContentPages contentPage, object configuration = null, bool clearHistory = false)
        {
            this.ContentPage = contentPage;
            this.Configuration = configuration;
            this.ClearHistory = clearHistory;
        }
    }
}
