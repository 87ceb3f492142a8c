/*
 * Request nesting a web font domain object under "userWebfontDomain". It is built either with a
 * domain name or as a delete request.
 */
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Users;
using Newtonsoft.Json;

namespace Solrelio.API.Services.UserService
{
	public sealed class UserWebFontDomainRequest : ApiRequest
	{
    [JsonProperty(PropertyName = "userWebfontDomain")]
    public UserWebFontDomainDataObject UserWebFontDomain { get; set; }

    /// <summary>
    /// With no argument the domain object is still created, with its Domain left null.
    /// </summary>
    public UserWebFontDomainRequest(string domainName = null)
    {
      UserWebFontDomain = new UserWebFontDomainDataObject { Domain = domainName };
    }

    /// <summary>
    /// The parameterless constructor first builds a domain object, which the initializer then
    /// replaces with one holding only the record state.
    /// </summary>
    public static UserWebFontDomainRequest CreateDeleteWebFontDomainRequest()
    {
      // Delete sends no domain name, only the Deleted record state.
      return new UserWebFontDomainRequest
      {
        UserWebFontDomain = new UserWebFontDomainDataObject {RecordState = (int) DataObjectBase.RecordStates.Deleted}
      };
    }
	}
}
