/*
 * List response whose web font domain list also serves as the generic Items of ApiListResponse.
 */
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Users;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Solrelio.API.Services.UserService
{
	public sealed class ListUserWebFontDomainsResponse : ApiListResponse<UserWebFontDomainDataObject>
	{
    public override IList<UserWebFontDomainDataObject> Items
    {
      get { return UserWebFontDomains; }
    }

    /// <summary>
    /// The attribute fixes the JSON key as "userWebfontDomains", with a lowercase "f", instead of
    /// the property name.
    /// </summary>
    [JsonProperty(PropertyName = "userWebfontDomains")]
    public IList<UserWebFontDomainDataObject> UserWebFontDomains { get; set; }
	}
}
