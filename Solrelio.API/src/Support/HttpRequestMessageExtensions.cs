/*
 * Sets one query parameter on a request's absolute URI, replacing an existing value of that name
 * rather than adding a duplicate. For example, ?a=1 with b=2 becomes ?a=1&b=2.
 */
using System;
using System.Net.Http;
using System.Web;

namespace Solrelio.API.Support
{
    public static class HttpRequestMessageExtensions
    {
        public static void AddQueryParameter(this HttpRequestMessage message, string paramName, string paramValue)
        {
            var uriBuilder = new UriBuilder(message.RequestUri);
            var query = HttpUtility.ParseQueryString(uriBuilder.Query);
            query[paramName] = paramValue;
            uriBuilder.Query = query.ToString();
            message.RequestUri = uriBuilder.Uri;
        }
    }
}
