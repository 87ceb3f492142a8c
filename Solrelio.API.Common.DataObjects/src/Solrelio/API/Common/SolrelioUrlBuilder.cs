/*
 * Builds absolute URLs on the endpoint held by the shared application context, read on every call,
 * so results follow any change to it. Most builders go through BuildUrlInternal, which adds the
 * AppStaticHash parameter, appends any extra query string and can add removetarget=1;
 * BuildSolrelioApiUrl and IsSolrelioUrl use the endpoint directly.
 */
using System;
using Solrelio.Support;

namespace Solrelio.API.Common
{
	public static class SolrelioUrlBuilder
	{
		private const string APP_STATIC_HASH = "YOUR_APP_STATIC_HASH";

		public static string BuildSolrelioApiUrl(string path)
		{
			return $"{ApplicationContext.SharedContext.ApiEndpointUrl}/{path}";
		}

		public static string BuildAccountUrl()
		{
			return BuildUrlInternal("account");
		}

		public static string BuildAccountReportsUrl(string userSubscriptionId = null)
		{
			// With an id the result looks like
			// {endpoint}/account/reports?AppStaticHash=<hash>&userSubscriptionID=42; the id is
			// inserted without URL encoding.
			return userSubscriptionId == null ? BuildUrlInternal("account/reports") : BuildUrlInternal("account/reports", $"userSubscriptionID={userSubscriptionId}");
		}

		public static string BuildAccountRedeemUrl()
		{
			return BuildUrlInternal("account/redeem");
		}

		public static string BuildAccountPaymentUrl()
		{
			return BuildUrlInternal("account/payment");
		}

		public static string BuildLostPasswordUrl()
		{
			return BuildUrlInternal("lostpassword");
		}

		public static string BuildRegistrationUrl()
		{
			return BuildUrlInternal("registration");
		}

		public static string BuildDiscoverFoundryBannerUrl()
		{
			return BuildUrlInternal("discover/foundrybanner", null, true);
		}

		public static string BuildDiscoverFontsInUseUrl()
		{
			return BuildUrlInternal("discover/fontsinuse", null, true);
		}

		public static string BuildCuratedCollectionsUrl()
		{
			return BuildUrlInternal("api/v2/webfontrows", "output=small&count=25", true);
		}

		public static string BuildHelpUrl(string sectionName)
		{
			// The help URL omits the hash parameter, and sectionName goes into the path without
			// encoding.
			return BuildUrlInternal($"help/{sectionName}", null, false, false);
		}

		public static bool IsSolrelioUrl(string url)
		{
			// Case-sensitive prefix check against the endpoint string; a null url returns false.
			return url?.StartsWith(ApplicationContext.SharedContext.ApiEndpointUrl) ?? false;
		}

		private static string BuildUrlInternal(string method, string queryString = null, bool removeTargetFlag = false, bool includeHash = true)
		{
			var endpointUrl = ApplicationContext.SharedContext.ApiEndpointUrl;
			var url = queryString != null
				? $"{endpointUrl}/{method}?AppStaticHash={APP_STATIC_HASH}&{queryString}"
				: $"{endpointUrl}/{method}?AppStaticHash={APP_STATIC_HASH}";

			// Rebuilds the URL without the hash when it is excluded, keeping only the optional
			// query string.
			if (!includeHash)
			{
				url = queryString != null
					? $"{endpointUrl}/{method}?{queryString}"
					: $"{endpointUrl}/{method}";
			}

			if (removeTargetFlag)
			{
				url = $"{url}&removetarget=1";
			}

			return url;
		}
	}
}
