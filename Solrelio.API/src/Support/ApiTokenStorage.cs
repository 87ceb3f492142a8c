/*
 * Holds an access token, its expiry and a refresh token taken from an OAuth token object. The
 * private setters leave FromOAuthToken as the only way to fill them.
 */
using System;
using Solrelio.API.Common.DataObjects;

namespace Solrelio.API.Support
{
    internal class ApiTokenStorage
    {
        public string AccessToken { get; private set; }

        public DateTime AccessExpires { get; private set; }

        public string RefreshToken { get; private set; }

        /// <summary>
        /// True at the exact expiry moment as well as after it.
        /// </summary>
        public bool IsAccessExpired => AccessExpires <= DateTime.UtcNow;


        /// <summary>
        /// Expires counts seconds since the Unix epoch; for example, 3600 gives one hour past it.
        /// The result is compared with UtcNow, so it is treated as UTC.
        /// </summary>
        public static ApiTokenStorage FromOAuthToken(OAuthTokenDataObject oAuthToken)
        {
            if (oAuthToken == null)
            {
                throw new ArgumentNullException(nameof(oAuthToken));
            }
            return new ApiTokenStorage
            {
                AccessToken   = oAuthToken.AccessToken,
                AccessExpires = new DateTime(1970, 1, 1).AddSeconds(oAuthToken.Expires),
                RefreshToken  = oAuthToken.RefreshToken
            };
        }

        public override string ToString() => $"AccessToken: {AccessToken}, " +
                                             $"{nameof(AccessExpires)}: {AccessExpires}, " +
                                             $"RefreshToken: {RefreshToken}, " +
                                             $"{nameof(IsAccessExpired)}: {IsAccessExpired}";
    }
}
