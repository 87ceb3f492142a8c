/*
 * Builds a token request with grant type "password" that carries the user's email and password.
 */
namespace Solrelio.API.Services.AuthService
{
    public class LoginRequest : TokenRequest
    {
        public LoginRequest(string email, string password) : base("password")
        {
            Email = email;
            Password = password;
        }
    }
}
