/*
 * Defines the JSON bodies for login and token refresh and the wrapper around a returned OAuth
 * token. With OptIn serialization, only JsonProperty members are read or written, under the names
 * given.
 */
using Refit;
using System.Net.Http;
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Support;
using Newtonsoft.Json;

namespace Solrelio.API.Services
{
	public partial class AuthService
	{
		[JsonObject(MemberSerialization.OptIn)]
		public class LoginRequest
		{
			[JsonProperty(PropertyName = "username")]
			public string Username { get; set; }

			[JsonProperty(PropertyName = "password")]
			public string Password { get; set; }

			/// <summary>
			/// Nullable, so leaving it unset is distinguishable from false.
			/// </summary>
			[JsonProperty(PropertyName = "acknowledges_terms_notifications")]
			public bool? AcknowledgesTermsNotifications { get; set; }
		}

		[JsonObject(MemberSerialization.OptIn)]
		public class TokenResponse : ApiResponse
		{
			[JsonProperty(PropertyName = "data")]
			public OAuthTokenDataObject Data { get; set; }
		}

		[JsonObject(MemberSerialization.OptIn)]
		public class RefreshTokenRequest
		{
			[JsonProperty(PropertyName = "refresh_token")]
			public string RefreshToken { get; set; }
		}
	}
}
