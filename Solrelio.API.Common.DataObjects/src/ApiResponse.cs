using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Refit;

namespace Solrelio.API.Common.DataObjects
{
	/// <summary>
	/// The API client calls PostProcessHttpResponseMessage after deserialising, so header values are filled
	/// in next to the JSON fields.
	/// </summary>
	public abstract class ApiResponse : IHttpResponseMessagePostProcessor, ITimestampedResponse, IErrorAwareResponse
	{
		private const string X_SERVER_TIMESTAMP_HEADER = "X-Server-Timestamp";

		[JsonProperty(PropertyName = "error")]
		public ErrorDataObject Error { get; set; }

		public long ServerTimestamp { get; set; }

		public virtual void PostProcessHttpResponseMessage(HttpResponseMessage message)
		{
			if (message.Headers.Contains(X_SERVER_TIMESTAMP_HEADER))
			{
				ServerTimestamp = long.Parse(message.Headers.GetValues(X_SERVER_TIMESTAMP_HEADER).First());
			}
		}
	}
}
