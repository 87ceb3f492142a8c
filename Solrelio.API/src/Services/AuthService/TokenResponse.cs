/*
 * Carries the token returned by the token endpoint, read from the JSON field "oAuthToken".
 */
using Solrelio.API.Common.DataObjects;
using Newtonsoft.Json;

namespace Solrelio.API.Services.AuthService
{
    public class TokenResponse : ApiResponse
    {
        [JsonProperty(PropertyName = "oAuthToken")]
        public OAuthTokenDataObject OAuthToken { get; set; }
    }
}
