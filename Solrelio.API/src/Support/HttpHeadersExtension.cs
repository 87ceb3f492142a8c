/*
 * Returns the first value of a header, or defaultValue (null unless given) when the header is
 * absent.
 */
using System.Linq;
using System.Net.Http.Headers;

namespace Solrelio.API.Support
{
    public static class HttpHeadersExtension
    {
        public static string GetValue(this HttpHeaders headers, string headerName, string defaultValue = null) => !headers.Contains(headerName) ? defaultValue : headers.GetValues(headerName).First();
    }
}
