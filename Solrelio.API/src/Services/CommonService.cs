/*
 * Defines response wrappers for four list calls. Each extends ApiResponse and carries its items as
 * an array under the JSON key data; OptIn serialization ignores any member without JsonProperty.
 */
using Refit;
using System.Net.Http;
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Support;
using Newtonsoft.Json;

namespace Solrelio.API.Services
{
	public partial class CommonService
	{
		/// <summary>
		/// A response with no data key leaves Data null rather than an empty array.
		/// </summary>
		[JsonObject(MemberSerialization.OptIn)]
		public class ListEncodingsResponse : ApiResponse
		{
			[JsonProperty(PropertyName = "data")]
			public EncodingDataObject[] Data { get; set; }
		}

		[JsonObject(MemberSerialization.OptIn)]
		public class ListFilterNodesResponse : ApiResponse
		{
			[JsonProperty(PropertyName = "data")]
			public FilterNodeDataObject[] Data { get; set; }
		}

		[JsonObject(MemberSerialization.OptIn)]
		public class ListSuggestionsResponse : ApiResponse
		{
			[JsonProperty(PropertyName = "data")]
			public SuggestionDataObject[] Data { get; set; }
		}

		[JsonObject(MemberSerialization.OptIn)]
		public class ListPromoBannersResponse : ApiResponse
		{
			[JsonProperty(PropertyName = "data")]
			public PromoBannerDataObject[] Data { get; set; }
		}
	}
}
