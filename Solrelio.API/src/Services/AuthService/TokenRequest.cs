/*
 * Holds the fields sent to the token endpoint. The setters are protected, so subclasses such as
 * LoginRequest and RefreshTokenRequest fill in only the fields their grant type needs.
 */
using Solrelio.API.Common.DataObjects;

namespace Solrelio.API.Services.AuthService
{
    public class TokenRequest : ApiRequest
    {
        public string Email { get; protected set; }
        public string Password { get; protected set; }
        public string GrantType { get; protected set; }
        public string RefreshToken { get; protected set; }

        public TokenRequest(string grantType = "password")
        {
            GrantType = grantType;
        }
    }
}
