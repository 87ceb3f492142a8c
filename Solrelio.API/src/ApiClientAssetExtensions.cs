/*
 * Builds an asset URI as host name + /assets/Uploads + assetUrl with no slash added, so assetUrl
 * should start with one.
 */
using System;

namespace Solrelio.API
{
    public static class ApiClientAssetExtensions
    {
        private const string ASSET_RESOURCE_URI_MASK = "{0}/assets/Uploads{1}";

        public static Uri GetUriForAssetResource(this IApiClient apiClient, string assetUrl) => new Uri(string.Format(ASSET_RESOURCE_URI_MASK, apiClient.ApiHostName, assetUrl));
    }
}
