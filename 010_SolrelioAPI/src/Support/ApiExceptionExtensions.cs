using Solrelio.API.Common.DataObjects;
using Refit;

namespace Solrelio.API.Support
{
    public static class ApiExceptionExtensions
    {
        /// <summary>
        /// Null when the body does not deserialize or has no error object.
        /// </summary>
        public static ErrorDataObject GetContentAsError(this ApiException apiException) => apiException.GetContentAs<ErrorResponse>()?.Error;
    }
}
