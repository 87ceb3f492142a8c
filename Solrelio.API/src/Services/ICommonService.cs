/*
 * Declares a Refit client for four GET endpoints: encodings, filter nodes, suggestions and promo
 * banners. None of them declares an Authorization header. Refit generates the implementation,
 * sends each AliasAs argument as a query parameter and deserializes the body into the response
 * type.
 */
using System.Threading;
using System.Threading.Tasks;
using Refit;
using Solrelio.API.Services.CommonService;

namespace Solrelio.API.Services
{
    public interface ICommonService
    {
        /// <summary>
        /// recordState defaults to 0 and output to "full", so a call with no arguments still sends
        /// both. count and timestamp are sent only when the caller gives them.
        /// </summary>
        [Get("/encodings")]
        Task<ListEncodingsResponse> ListEncodings(
            [AliasAs("count")] int? count = null,
            [AliasAs("recordState")] int? recordState = 0,
            [AliasAs("output")] string output =
                "full",
            [AliasAs("timestamp")] long? timestamp = null,
            CancellationToken cancellationToken =
                default(CancellationToken));

        [Get("/filterNodes")]
        Task<ListFilterNodesResponse> ListFilterNodes(
            [AliasAs("count")] int? count = null,
            [AliasAs("recordState")] int? recordState = 0,
            [AliasAs("output")] string output =
                "full",
            CancellationToken cancellationToken =
                default(CancellationToken));

        /// <summary>
        /// Suggestions default to the smallest output level, "micro", and, unlike the other lists
        /// here, take no count.
        /// </summary>
        [Get("/suggestions")]
        Task<ListSuggestionsResponse>
            ListSuggestions(
                [AliasAs("recordState")] int? recordState = 0,
                [AliasAs("output")] string output = "micro",
                [AliasAs("timestamp")] long? timestamp = null,
                CancellationToken cancellationToken =
                    default(CancellationToken));

        [Get("/promoBanners")]
        Task<ListPromoBannersResponse> ListPromoBanners(
            [AliasAs("output")] string output =
                "full",
            CancellationToken cancellationToken =
                default(CancellationToken));
    }
}
