/*
 * Refit interface for the token endpoint. Both methods post to the same path and differ only in
 * the body type, whose grant type field distinguishes a login from a refresh. The "output"
 * argument goes as a query parameter and defaults to "small".
 */
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace Solrelio.API.Services
{
    public interface IAuthService
    {
        [Post("/oauth/token")]
        Task<AuthService.TokenResponse> Login(
            [Body(BodySerializationMethod.Default)] AuthService.LoginRequest request, 
            [AliasAs("output")] string output = "small",
            CancellationToken cancellationToken = default(CancellationToken));

        [Post("/oauth/token")]
        Task<AuthService.TokenResponse> RefreshToken(
            [Body(BodySerializationMethod.Default)] AuthService.RefreshTokenRequest request, 
            [AliasAs("output")] string output = "small",
            CancellationToken cancellationToken = default(CancellationToken));
    }
}
