/*
 * Response holding a CSS code object, bound to the lowercase "csscode" JSON key.
 */
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Common;
using Newtonsoft.Json;

namespace Solrelio.API.Services.UserService
{
	public sealed class GetUserWebFontCssCodesResponse : ApiResponse
	{
		[JsonProperty(PropertyName = "csscode")]
		public CssCodeDataObject CssCode { get; set; }
	}
}
