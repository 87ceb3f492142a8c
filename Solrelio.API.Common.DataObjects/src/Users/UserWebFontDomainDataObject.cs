/*
 * Domain registered for a user's web fonts, with its creation timestamp and owning user.
 */
using Newtonsoft.Json;

namespace Solrelio.API.Common.DataObjects.Users
{
	public sealed class UserWebFontDomainDataObject : DataObjectBase
	{
		[JsonProperty(PropertyName = "created")]
		public long CreatedTimestamp { get; set; }

		[JsonProperty(PropertyName = "domain")]
		public string Domain { get; set; }

		[JsonProperty(PropertyName = "user")]
		public UserDataObject User { get; set; }

	}
}
