/*
 * Builds a token request with grant type "refreshToken" that carries only the refresh token.
 */
namespace Solrelio.API.Services.AuthService
{
    public class RefreshTokenRequest : TokenRequest
    {
        public RefreshTokenRequest(string refreshToken) : base("refreshToken")
        {
            RefreshToken = refreshToken;
        }
    }
}
