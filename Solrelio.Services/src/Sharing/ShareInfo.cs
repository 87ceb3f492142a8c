/*
 * Immutable description of a share: the channel, the URL, and optional text that stays null when
 * omitted.
 */
namespace Solrelio.Services.Sharing
{
    public class ShareInfo
    {
        public ShareTypes ShareType { get; }
        public string ShareUrl { get; }
        public string ShareText { get; }

        public ShareInfo(ShareTypes type, string url, string text = null)
        {
            this.ShareType = type;
            this.ShareUrl = url;
            this.ShareText = text;
        }
    }
}
