/*
 * Token grant from authentication: access and refresh tokens, type, scope, expiry value and the
 * user it belongs to.
 */
using Solrelio.API.Common.DataObjects.Users;

namespace Solrelio.API.Common.DataObjects
{
	public class OAuthTokenDataObject
	{
		public UserDataObject User { get; set; }

		public string Scope { get; set; }

		public string TokenType { get; set; }

		public int Expires { get; set; }

		public string RefreshToken { get; set; }

		public string AccessToken { get; set; }
	}
}
