/*
 * Declares downloads of assets, images and URIs, returned as raw bytes or WPF bitmap images, each
 * taking an optional cache facade and absolute expiration.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Belvodex.Caching;

namespace Solrelio.Data.Services
{
    public interface IDownloadService
    {
        #region Methods
        /// <summary>
        /// Downloads an asset.
        /// </summary>
        Task<byte[]> DownloadAssetAsync(string assetUrl, ICacheFacade cache = null, DateTimeOffset? absoluteExpiration = default(DateTimeOffset?));
        /// <summary>
        /// Unlike the byte-array downloads, both image methods take a configureAwait flag,
        /// defaulting to true.
        /// </summary>
        Task<BitmapImage> DownloadImageAssetAsync(string assetUrl, ICacheFacade cache = null, DateTimeOffset? absoluteExpiration = default(DateTimeOffset?), bool configureAwait = true);
        Task<BitmapImage> DownloadImageFromUrlAsync(string imageUrl, ICacheFacade cache = null, DateTimeOffset? absoluteExpiration = default(DateTimeOffset?), bool configureAwait = true);
        Task<byte[]> DownloadFromUriAsync(Uri uri, ICacheFacade cache = null, DateTimeOffset? absoluteExpiration = default(DateTimeOffset?));
        #endregion
    }
}
