/*
 * Carries out a share on the chosen channel. Facebook, Twitter and email each fill a format mask
 * with escaped values and hand the resulting URL to the shell through Process.Start. The link case
 * copies the raw URL to the clipboard instead. ShareCommand wraps Share so that a view can bind to
 * it, passing a ShareInfo as the parameter.
 */
namespace Solrelio.Services.Sharing
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Input;

    using Belvodex.MVVM.Core;

    public sealed class SharingService : ISharingService
    {
        private const string FACEBOOK_SHARE_MASK = "https://www.facebook.com/sharer/sharer.php?u={0}";
        private const string TWITTER_SHARE_MASK = "https://twitter.com/intent/tweet?text={0}+-+{1}";
        /// <summary>
        /// The mailto has no recipient; ShareText becomes the subject and ShareUrl the body.
        /// </summary>
        private const string EMAIL_SHARE_MASK = "mailto:?subject={0}&body={1}";

        public ICommand ShareCommand { get; }

        public SharingService()
        {
            this.ShareCommand = new DelegatingCommand<ShareInfo>(this.Share);
        }
        
        public void Share(ShareInfo shareInfo)
        {
            // A null shareInfo throws NullReferenceException here, before any channel is chosen.
            switch (shareInfo.ShareType)
            {
                case ShareTypes.Facebook:
                    ShareViaFacebook(shareInfo);
                    break;
                case ShareTypes.Twitter:
                    ShareViaTwitter(shareInfo);
                    break;
                case ShareTypes.Link:
                    ShareViaCopyLink(shareInfo);
                    break;
                case ShareTypes.Email:
                    ShareViaEmail(shareInfo);
                    break;
                default:
                    // Reached only for a value outside the enum, such as an integer cast to
                    // ShareTypes.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static void ShareViaFacebook(ShareInfo shareInfo)
        {
            Process.Start(string.Format(FACEBOOK_SHARE_MASK, EscapeDataString(shareInfo.ShareUrl)));
        }

        private static void ShareViaTwitter(ShareInfo shareInfo)
        {
            Process.Start(string.Format(TWITTER_SHARE_MASK, EscapeDataString(shareInfo.ShareText), EscapeDataString(shareInfo.ShareUrl)));
        }

        private static void ShareViaCopyLink(ShareInfo shareInfo)
        {
            // The URL is copied unescaped; Clipboard requires an STA thread, and a null URL makes
            // SetText throw ArgumentNullException.
            Clipboard.SetText(shareInfo.ShareUrl);
        }

        private static void ShareViaEmail(ShareInfo shareInfo)
        {
            Process.Start(string.Format(EMAIL_SHARE_MASK, EscapeDataString(shareInfo.ShareText), EscapeDataString(shareInfo.ShareUrl)));
        }

        /// <summary>
        /// Escapes a value for a query string, so a space, '&amp;', '#' or the share URL's own query
        /// stays inside its parameter; null gives an empty value.
        /// </summary>
        private static string EscapeDataString(string value)
        {
            return Uri.EscapeDataString(value ?? string.Empty);
        }
    }
}
