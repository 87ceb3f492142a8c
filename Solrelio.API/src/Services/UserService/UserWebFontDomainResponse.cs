/*
 * Response holding one web font domain object, bound to the "userWebfontDomain" JSON key.
 */
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Users;
using Newtonsoft.Json;

namespace Solrelio.API.Services.UserService
{
	public sealed class UserWebFontDomainResponse : ApiResponse
	{
    [JsonProperty(PropertyName = "userWebfontDomain")]
		public UserWebFontDomainDataObject UserWebFontDomain { get; set; } 
	}
}
