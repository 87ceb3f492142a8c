/*
 * Result of a login or refresh attempt: a success flag plus an optional AuthException describing
 * the failure.
 */
namespace Solrelio.Auth
{
    public class AuthResult
    {
        public bool Success { get; }

        public AuthException Exception { get; }

        internal AuthResult(bool success, AuthException authException = null)
        {
            Success = success;
            Exception = authException;
        }

        public void ThrowExceptionOnError()
        {
            if (!Success)
            {
                // A failure with no attached exception, such as a network error, still throws with
                // this generic message.
                throw Exception ?? new AuthException("Authentication failed.");
            }
        }
    }
}
