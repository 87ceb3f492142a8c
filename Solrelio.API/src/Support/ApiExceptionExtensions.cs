/*
 * Reads an ApiException body as an ErrorResponse and returns its Error. The result is null when
 * the body is not valid JSON or has no error object; other exceptions propagate.
 */
using Solrelio.API.Common.DataObjects;
using Newtonsoft.Json;
using Refit;

namespace Solrelio.API.Support
{
    public static class ApiExceptionExtensions
    {
        public static ErrorDataObject GetContentAsError(this ApiException apiException)
        {
            try
            {
                return apiException.GetContentAs<ErrorResponse>()?.Error;
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
