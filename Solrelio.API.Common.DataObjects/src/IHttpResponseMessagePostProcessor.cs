using System.Net.Http;

namespace Solrelio.API.Common.DataObjects
{
    /// <summary>
    /// A reply that reads values from the HTTP response itself (headers) after its body is
    /// deserialized; the API client calls it on every reply.
    /// </summary>
    public interface IHttpResponseMessagePostProcessor
    {
        void PostProcessHttpResponseMessage(HttpResponseMessage message);
    }
}
