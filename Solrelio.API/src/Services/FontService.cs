/*
 * Defines request and response shapes for type foundry, font family, meta-info and font preview
 * calls. List responses hold arrays and Get responses hold a single object, each under data on an
 * ApiResponse. ListMetaInfoRequest is the only request body here, and OptIn serialization covers
 * only members marked with JsonProperty.
 */
using Refit;
using System.Net.Http;
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Support;
using Newtonsoft.Json;

namespace Solrelio.API.Services
{
	public partial class FontService
	{
		[JsonObject(MemberSerialization.OptIn)]
		public class ListTypeFoundriesResponse : ApiResponse
		{
			[JsonProperty(PropertyName = "data")]
			public TypeFoundryDataObject[] Data { get; set; }
		}

		/// <summary>
		/// Uses the same data key as the list response but binds it to one object, so an array
		/// under data would fail to deserialize.
		/// </summary>
		[JsonObject(MemberSerialization.OptIn)]
		public class GetTypeFoundryResponse : ApiResponse
		{
			[JsonProperty(PropertyName = "data")]
			public TypeFoundryDataObject Data { get; set; }
		}

		[JsonObject(MemberSerialization.OptIn)]
		public class ListFontFamiliesResponse : ApiResponse
		{
			[JsonProperty(PropertyName = "data")]
			public FontFamilyDataObject[] Data { get; set; }
		}

		[JsonObject(MemberSerialization.OptIn)]
		public class GetFontFamilyResponse : ApiResponse
		{
			[JsonProperty(PropertyName = "data")]
			public FontFamilyDataObject Data { get; set; }
		}

		[JsonObject(MemberSerialization.OptIn)]
		public class ListMetaInfoRequest
		{
			/// <summary>
			/// The strings may be null, and Offset and Count are nullable, so an unset number stays
			/// distinguishable from 0.
			/// </summary>
			[JsonProperty(PropertyName = "filter")]
			public string Filter { get; set; }

			[JsonProperty(PropertyName = "offset")]
			public int? Offset { get; set; }

			[JsonProperty(PropertyName = "count")]
			public int? Count { get; set; }

			[JsonProperty(PropertyName = "sorting")]
			public string Sorting { get; set; }
		}

		[JsonObject(MemberSerialization.OptIn)]
		public class ListMetaInfoResponse : ApiResponse
		{
			[JsonProperty(PropertyName = "data")]
			public MetaInfoDataObject[] Data { get; set; }
		}

        /// <summary>
        /// Preview items arrive under data as FontPreviewImageDataObject entries, shaped like the
        /// other list responses.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class ListFontPreviewsResponse : ApiResponse
        {
            [JsonProperty(PropertyName = "data")]
            public FontPreviewImageDataObject[] Data { get; set; }
        }
	}
}
