/*
 * Declares a Refit client for browsing type foundries and font families, fetching previews and
 * meta information, and downloading font files. Catalogue reads declare no Authorization header.
 * Previews and meta information send the static value X-Token-Optional, and downloads send the
 * static value X-Token, each exactly as written in its attribute. Download methods return the raw
 * HttpContent rather than a deserialized model, so the caller reads the bytes itself.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using Solrelio.API.Services.FontService;

namespace Solrelio.API.Services
{
    public interface IFontService
    {
        /// <summary>
        /// sorting defaults to "random" and recordState to 0. count, filter and timestamp are sent
        /// only when set.
        /// </summary>
        [Get("/foundries")]
        Task<ListTypeFoundriesResponse> ListTypeFoundries(
            [AliasAs("count")] int? count = null,
            [AliasAs("filter")] string filter = null,
            [AliasAs("sorting")] string sorting = "random",
            [AliasAs("recordState")] int? recordState = 0,
            [AliasAs("output")] string output = "small",
            [AliasAs("timestamp")] int? timestamp = null,
            CancellationToken cancellationToken =
                default(CancellationToken)
        );

        [Get("/foundries/{id}")]
        Task<GetTypeFoundryResponse> GetTypeFoundry(string id,
            [AliasAs("output")] string output = "full",
            CancellationToken cancellationToken =
                default(CancellationToken));

        /// <summary>
        /// count and offset page through the list. foundryId goes out under the query name
        /// foundryID. sorting has no default here, unlike ListTypeFoundries.
        /// </summary>
        [Get("/fontFamilies")]
        Task<ListFontFamiliesResponse> ListFontFamilies(
            [AliasAs("count")] int? count = null,
            [AliasAs("offset")] int? offset = null,
            [AliasAs("filter")] string filter = null,
            [AliasAs("sorting")] string sorting = null,
            [AliasAs("search")] string search = null,
            [AliasAs("foundryID")] string foundryId = null,
            [AliasAs("recordState")] int? recordState = 0,
            [AliasAs("output")] string output = "small",
            [AliasAs("timestamp")] int? timestamp = null,
            CancellationToken cancellationToken =
                default(CancellationToken));

        [Get("/fontFamilies/{id}")]
        Task<GetFontFamilyResponse> GetFontFamily(string id,
            [AliasAs("output")] string output = "full",
            CancellationToken cancellationToken =
                default(CancellationToken));

        /// <summary>
        /// The request object travels as the POST body, while output still goes in the query
        /// string.
        /// </summary>
        [Post("/metaInfo")]
        [Headers("Authorization: X-Token-Optional")]
        Task<ListMetaInfoResponse> ListMetaInfo(
            [Body] ListMetaInfoRequest request,
            [AliasAs("output")] string output = "small",
            CancellationToken cancellationToken =
                default(CancellationToken));

        /// <summary>
        /// Every styling argument except output is required and sent as a query value. fontIds and
        /// the other multi-value options are plain strings, so the caller builds any list format.
        /// The route placeholder is bound by the matching parameter name fontFamilyId.
        /// </summary>
        [Get("/fontFamilies/{fontFamilyId}/fontPreviews")]
        [Headers("Authorization: X-Token-Optional")]
        Task<ListFontPreviewsResponse> ListFontPreviews(string fontFamilyId,
            [AliasAs("bgColor")] string bgColor,
            [AliasAs("fontCase")] string fontCase,
            [AliasAs("fontFigure")] string fontFigure,
            [AliasAs("fontIDs")] string fontIds,
            [AliasAs("fontStylisticSets")] string fontStylisticSets,
            [AliasAs("fontTypographies")] string fontTypographies,
            [AliasAs("text")] string text,
            [AliasAs("output")] string output = "micro",
            CancellationToken token = default(CancellationToken)
        );

        /// <summary>
        /// trial defaults to 0 and, being a non-nullable int, is always sent.
        /// </summary>
        [Get("/fontFamilies/{id}/download")]
        [Headers("Authorization: X-Token")]
        Task<HttpContent> DownloadFontFamily(string id,
            [AliasAs("trial")] int trial = 0,
            CancellationToken cancellationToken =
                default(CancellationToken));

        [Get("/fonts/{id}/download")]
        [Headers("Authorization: X-Token")]
        Task<HttpContent> DownloadFont(string id,
            [AliasAs("trial")] int trial = 0,
            CancellationToken cancellationToken =
                default(CancellationToken));

        /// <summary>
        /// The zip=1 flag is fixed in the route template, so this call takes only the id and has no
        /// trial argument, unlike DownloadFont.
        /// </summary>
        [Get("/fonts/{id}/download?zip=1")]
        [Headers("Authorization: X-Token")]
        Task<HttpContent> DownloadFontZip(string id,
            CancellationToken cancellationToken =
                default(CancellationToken));
    }
}
