using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Refit;
using Solrelio.API.Common.DataObjects;

namespace Solrelio.API.Support
{
    /// <summary>
    /// The Newtonsoft serializer of Refit, plus the reply post-processing: after a body is
    /// deserialized into an IHttpResponseMessagePostProcessor (every ApiResponse), the reply's
    /// HttpResponseMessage, remembered by the client handler, is handed to it so header values
    /// such as X-Total-Count and X-Server-Timestamp are read on every reply.
    /// </summary>
    internal class PostProcessingContentSerializer : IHttpContentSerializer, ISynchronousContentDeserializer
    {
        /// <summary>
        /// Keyed by the reply's content, the object Refit deserializes from; weak, so a reply is
        /// forgotten with its content.
        /// </summary>
        private static readonly ConditionalWeakTable<HttpContent, HttpResponseMessage> ResponsesByContent = new ConditionalWeakTable<HttpContent, HttpResponseMessage>();

        private readonly NewtonsoftJsonContentSerializer _serializer;

        public PostProcessingContentSerializer(JsonSerializerSettings jsonSerializerSettings)
        {
            _serializer = new NewtonsoftJsonContentSerializer(jsonSerializerSettings);
        }

        /// <summary>
        /// Called by the client handler for every reply it returns.
        /// </summary>
        internal static void RememberResponse(HttpResponseMessage response)
        {
            if (response.Content != null)
            {
                ResponsesByContent.Add(response.Content, response);
            }
        }

        public async Task<T> FromHttpContentAsync<T>(HttpContent content, CancellationToken cancellationToken = default(CancellationToken))
        {
            var result = await _serializer.FromHttpContentAsync<T>(content, cancellationToken).ConfigureAwait(false);
            if (result is IHttpResponseMessagePostProcessor postProcessor && content != null && ResponsesByContent.TryGetValue(content, out var response))
            {
                postProcessor.PostProcessHttpResponseMessage(response);
            }
            return result;
        }

        public HttpContent ToHttpContent<T>(T item) => _serializer.ToHttpContent(item);

        public string GetFieldNameForProperty(PropertyInfo propertyInfo) => _serializer.GetFieldNameForProperty(propertyInfo);

        public T DeserializeFromString<T>(string content) => _serializer.DeserializeFromString<T>(content);
    }
}
