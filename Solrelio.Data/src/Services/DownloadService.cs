/*
 * Downloads byte data and images over HTTP, with an optional cache and at most 25 downloads in
 * flight at once. Asset names are turned into URIs by the API client, and every path ends in
 * DownloadFromUriAsync. That method returns a cached copy when one is present, and otherwise waits
 * for a semaphore slot, fetches and caches the result. The image helpers decode the bytes into a
 * BitmapImage and return null when there is no data or the format is not supported.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Belvodex.Caching;
using Belvodex.Commons.Images;
using Solrelio.API;
using log4net;

namespace Solrelio.Data.Services
{
    public class DownloadService : IDownloadService
    {
        /// <summary>
        /// Reports the semaphore's capacity; both are set from the same constant.
        /// </summary>
        public int MaxConcurrentRequests { get; }
        private const int DefaultMaxConcurrentRequests = 25;

        private readonly IApiClient _apiClient;
        private readonly SemaphoreSlim _limitSemaphore;

        /// <summary>
        /// One HttpClient is reused for every request.
        /// </summary>
        private readonly HttpClient _httpClient = new HttpClient();

        #region Construction

        public DownloadService(IApiClient apiClient)
        {
            _apiClient = apiClient;
            _limitSemaphore = new SemaphoreSlim(DefaultMaxConcurrentRequests);
            MaxConcurrentRequests = DefaultMaxConcurrentRequests;
        }

        #endregion

        #region Implement IDownloadService

        public async Task<byte[]> DownloadAssetAsync(string assetUrl, ICacheFacade cache = null, DateTimeOffset? absoluteExpiration = null)
        {
            // The API client maps the asset name to a full URI, which is also the cache key used
            // below.
            var uri = _apiClient.GetUriForAssetResource(assetUrl);
            Logger.DebugFormat("Downloading asset resource from URI {0}...", uri);
            return await DownloadFromUriAsync(uri, cache, absoluteExpiration).ConfigureAwait(false);
        }

        public async Task<BitmapImage> DownloadImageAssetAsync(string assetUrl, ICacheFacade cache = null, DateTimeOffset? absoluteExpiration = null, bool configureAwait = true)
        {
            // configureAwait is passed straight to ConfigureAwait, so true resumes on the caller's
            // context after the download.
            var data = await DownloadAssetAsync(assetUrl, cache, absoluteExpiration).ConfigureAwait(configureAwait);
            if (data == null) return null;
            try
            {
                return ImageUtilities.CreateBitmapImageFromBytesArray(data);
            }
            catch (NotSupportedException ex)
            {
                Logger.Error($"Error creating bitmap image from '{assetUrl}'.", ex);
                return null;
            }
        }

        public async Task<BitmapImage> DownloadImageFromUrlAsync(string imageUrl, ICacheFacade cache = null, DateTimeOffset? absoluteExpiration = null, bool configureAwait = true)
        {
            // new Uri throws for a malformed or relative string before any cache lookup or
            // download.
            var data = await DownloadFromUriAsync(new Uri(imageUrl), cache, absoluteExpiration).ConfigureAwait(configureAwait);
            if (data == null) return null;
            try
            {
                return ImageUtilities.CreateBitmapImageFromBytesArray(data);
            }
            catch (NotSupportedException ex)
            {
                Logger.Error($"Error creating bitmap image from '{imageUrl}'.", ex);
                return null;
            }
        }

        public async Task<byte[]> DownloadFromUriAsync(Uri uri, ICacheFacade cache = null, DateTimeOffset? absoluteExpiration = null)
        {
            // The key is the full absolute URI, so the same path with a different query string is
            // a separate entry.
            var cacheItemKey = uri.AbsoluteUri;
            var data = cache?.Get<byte[]>(cacheItemKey);
            if (data != null)
            {
                Logger.Debug($"Loaded data with key '{uri.AbsolutePath}' from cache.");
                return data;
            }

            // A cache hit has already returned without taking a slot, so only real downloads count
            // against the limit of 25.
            await _limitSemaphore.WaitAsync().ConfigureAwait(true);

            try
            {
                Logger.Debug($"Downloading data from '{uri.AbsolutePath}'...");

                data = await _httpClient.GetByteArrayAsync(uri).ConfigureAwait(false);
                // Without an expiration the entry gets no time-based expiry.
                cache?.Add(cacheItemKey, data, absoluteExpiration ?? System.Runtime.Caching.ObjectCache.InfiniteAbsoluteExpiration);
                Logger.Debug($"Successfully downloaded '{uri.AbsolutePath}'; data size = {data.Length}.");
                return data;
            }
            catch (Exception ex)
            {
                Logger.Error($"Error downloading data from '{uri.AbsolutePath}'.", ex);
                throw;
            }
            finally
            {
                // Released in finally so a failed download frees its slot.
                _limitSemaphore.Release();
            }
        }

        #endregion

        #region Internal Data

        private static readonly ILog Logger = LogManager.GetLogger(typeof(DownloadService));

        #endregion
    }
}
