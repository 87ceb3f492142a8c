/*
 * Declares a Refit client for user data: the profile, synchronization and umbrella items,
 * subscriptions, web font domains and CSS codes, and user collections with their items, follows
 * and ordering. Most methods send the static header Authorization: X-Token. GetUserCollection
 * sends X-Token-Optional, and the curated and storefront lists send none. Write calls pass a
 * request model as the body and still take an output query value. Several methods share response
 * types, so create, update, delete, copy, follow and unfollow of a collection all return
 * UserCollectionResponse.
 */
using System.Threading;
using System.Threading.Tasks;
using Refit;
using Solrelio.API.Services.UserService;

namespace Solrelio.API.Services
{
    public interface IUserService
    {
        [Get("/user")]
        [Headers("Authorization: X-Token")]
        Task<CurrentUserResponse> GetCurrentUser(
            [AliasAs("output")] string output = "small",
            CancellationToken cancellationToken =
                default(CancellationToken));

        /// <summary>
        /// When timestamp is left at null it is omitted from the query, and only output is sent.
        /// </summary>
        [Get("/synchronizationItems")]
        [Headers("Authorization: X-Token")]
        Task<ListSynchronizationItemsResponse> ListSynchronizationItems(
            [AliasAs("output")] string output = "full",
            [AliasAs("timestamp")] long? timestamp = null,
            CancellationToken cancellationToken =
                default(CancellationToken));

        [Get("/userUmbrellaItems")]
        [Headers("Authorization: X-Token")]
        Task<ListUserUmbrellaItemsResponse> ListUserUmbrellaItems(
            [AliasAs("output")] string output = "full",
            [AliasAs("timestamp")] long? timestamp = null,
            CancellationToken cancellationToken =
                default(CancellationToken));

        /// <summary>
        /// Creation uses POST on the collection path. The four update variants below use PUT on a
        /// path holding the item id. All five take SubscriptionRequest as the body.
        /// </summary>
        [Post("/userUmbrellaItems/userSubscription")]
        [Headers("Authorization: X-Token")]
        Task<PerformSubscriptionResponse> PerformSubscription(
            [Body] SubscriptionRequest rentalRequest,
            [AliasAs("output")] string output = "full",
            CancellationToken cancellationToken =
                default(CancellationToken));

        [Put("/userUmbrellaItems/{id}/userSubscription")]
        [Headers("Authorization: X-Token")]
        Task<UpdateSubscriptionResponse> UpdateSubscription(string id,
            [Body] SubscriptionRequest request,
            [AliasAs("output")] string output = "full",
            CancellationToken cancellationToken =
                default(CancellationToken));

        /// <summary>
        /// Same body and response as UpdateSubscription; only the route segment
        /// trialUserSubscription differs.
        /// </summary>
        [Put("/userUmbrellaItems/{id}/trialUserSubscription")]
        [Headers("Authorization: X-Token")]
        Task<UpdateSubscriptionResponse> UpdateTrialSubscription(string id,
            [Body] SubscriptionRequest request,
            [AliasAs("output")] string output = "full",
            CancellationToken cancellationToken =
                default(CancellationToken));

        [Put("/userUmbrellaItems/{id}/userWebfont")]
        [Headers("Authorization: X-Token")]
        Task<UpdateSubscriptionResponse> UpdateWebFontSubscription(string id,
            [Body] SubscriptionRequest rentalRequest,
            [AliasAs("output")] string output = "full",
            CancellationToken cancellationToken =
                default(CancellationToken));

        /// <summary>
        /// Differs from UpdateWebFontSubscription only by the extra upgrade segment in the route.
        /// </summary>
        [Put("/userUmbrellaItems/{id}/userWebfont/upgrade")]
        [Headers("Authorization: X-Token")]
        Task<UpdateSubscriptionResponse> UpgradeWebFontSubscription(string id,
            [Body] SubscriptionRequest rentalRequest,
            [AliasAs("output")] string output = "full",
            CancellationToken cancellationToken =
                default(CancellationToken));

        /// <summary>
        /// type defaults to the comma-separated string "0,1,2", sent as one query value.
        /// recordState defaults to null here, so unlike the other lists it is omitted rather than
        /// sent as 0.
        /// </summary>
        [Get("/userCollections")]
        [Headers("Authorization: X-Token")]
        Task<ListUserCollectionsResponse> ListUserCollections(
            [AliasAs("count")] int? count = null,
            [AliasAs("offset")] int? offset = null,
            [AliasAs("type")] string type = "0,1,2",
            [AliasAs("recordState")] int? recordState = null,
            [AliasAs("output")] string output = "medium",
            [AliasAs("timestamp")] long? timestamp = null,
            CancellationToken cancellationToken =
                default(CancellationToken));

        /// <summary>
        /// Takes an optional hash query value and is the only collection call that sends
        /// X-Token-Optional instead of X-Token.
        /// </summary>
        [Get("/userCollections/{id}")]
        [Headers("Authorization: X-Token-Optional")]
        Task<UserCollectionResponse> GetUserCollection(string id,
            [AliasAs("hash")] string hash = null,
            [AliasAs("output")] string output = "full",
            CancellationToken cancellationToken =
                default(CancellationToken));

        [Post("/userCollections")]
        [Headers("Authorization: X-Token")]
        Task<UserCollectionResponse> CreateUserCollection(
            [Body] UserCollectionRequest request,
            [AliasAs("output")] string output = "full",
            CancellationToken cancellationToken =
                default(CancellationToken));

        [Put("/userCollections/{id}")]
        [Headers("Authorization: X-Token")]
        Task<UserCollectionResponse> UpdateUserCollection(string id,
            [Body] UserCollectionRequest request,
            [AliasAs("output")] string output = "full",
            CancellationToken cancellationToken =
                default(CancellationToken));

        [Delete("/userCollections/{id}")]
        [Headers("Authorization: X-Token")]
        Task<UserCollectionResponse> DeleteUserCollection(string id,
            [AliasAs("output")] string output = "full",
            CancellationToken cancellationToken =
                default(CancellationToken));

        /// <summary>
        /// Posts a UserCollectionRequest body against an existing id and returns a
        /// UserCollectionResponse, the same type that create returns.
        /// </summary>
        [Post("/userCollections/{id}/copy")]
        [Headers("Authorization: X-Token")]
        Task<UserCollectionResponse> CopyUserCollection(string id,
            [Body] UserCollectionRequest request,
            [AliasAs("output")] string output = "full",
            CancellationToken cancellationToken =
                default(CancellationToken));

        /// <summary>
        /// Follow uses PUT and unfollow uses DELETE on separate route segments. Neither sends a
        /// body, and both default output to "medium".
        /// </summary>
        [Put("/userCollections/{id}/follow")]
        [Headers("Authorization: X-Token")]
        Task<UserCollectionResponse> FollowUserCollection(string id,
            [AliasAs("output")] string output = "medium",
            CancellationToken cancellationToken =
                default(CancellationToken));

        [Delete("/userCollections/{id}/unfollow")]
        [Headers("Authorization: X-Token")]
        Task<UserCollectionResponse> UnfollowUserCollection(string id,
            [AliasAs("output")] string output = "medium",
            CancellationToken cancellationToken =
                default(CancellationToken));

        /// <summary>
        /// Returns ListUserCollectionsResponse, the list type, rather than a single collection,
        /// with output defaulting to "small".
        /// </summary>
        [Put("/userCollections/reorder")]
        [Headers("Authorization: X-Token")]
        Task<ListUserCollectionsResponse> ReorderUserCollection(
            [Body] UserCollectionReorderRequest request,
            [AliasAs("output")] string output = "small",
            CancellationToken cancellationToken =
                default(CancellationToken));

        [Post("/userCollectionItems")]
        [Headers("Authorization: X-Token")]
        Task<UserCollectionItemResponse> CreateUserCollectionItem(
            [Body] UserCollectionItemRequest request,
            [AliasAs("output")] string output = "medium",
            CancellationToken cancellationToken =
                default(CancellationToken));

        [Delete("/userCollectionItems/{id}")]
        [Headers("Authorization: X-Token")]
        Task<UserCollectionItemResponse> DeleteUserCollectionItem(string id,
            [AliasAs("output")] string output = "medium",
            CancellationToken cancellationToken =
                default(CancellationToken));

        /// <summary>
        /// Declares no Authorization header. count, offset, sorting and timestamp are sent only
        /// when set.
        /// </summary>
        [Get("/userCollections/curated")]
        Task<ListUserCollectionsResponse> ListCuratedCollections(
            [AliasAs("count")] int? count = null,
            [AliasAs("offset")] int? offset = null,
            [AliasAs("sorting")] string sorting = null,
            [AliasAs("output")] string output = "small",
            [AliasAs("timestamp")] long? timestamp = null,
            CancellationToken cancellationToken =
                default(CancellationToken));

        /// <summary>
        /// seed has no default, so every caller must supply it. It is sent under the query name
        /// rand.
        /// </summary>
        [Get("/userCollections/storefront")]
        Task<ListUserCollectionsResponse> ListRandomCuratedCollections(
            [AliasAs("rand")] int seed,
            [AliasAs("count")] int? count = null,
            [AliasAs("output")] string output = "small",
            CancellationToken cancellationToken =
                default(CancellationToken));

        [Get("/userWebfontDomains")]
        [Headers("Authorization: X-Token")]
        Task<ListUserWebFontDomainsResponse> ListUserWebFontDomains(
            [AliasAs("output")] string output = "full",
            CancellationToken cancellationToken =
                default(CancellationToken));

        [Post("/userWebfontDomains")]
        [Headers("Authorization: X-Token")]
        Task<UserWebFontDomainResponse> CreateUserWebFontDomain(
            [Body] UserWebFontDomainRequest createRequest,
            [AliasAs("output")] string output = "medium",
            CancellationToken cancellationToken =
                default(CancellationToken));

        /// <summary>
        /// Sends a PUT with a UserWebFontDomainRequest body to the domain's id path, not an HTTP
        /// DELETE.
        /// </summary>
        [Put("/userWebfontDomains/{id}")]
        [Headers("Authorization: X-Token")]
        Task<UserWebFontDomainResponse> DeleteUserWebFontDomain(string id,
            [Body] UserWebFontDomainRequest deleteRequest,
            [AliasAs("output")] string output = "medium",
            CancellationToken cancellationToken =
                default(CancellationToken));

        /// <summary>
        /// Posts under the umbrella items path but returns UserWebFontDomainResponse, the same type
        /// as the domain calls above.
        /// </summary>
        [Post("/userUmbrellaItems/userWebFont")]
        [Headers("Authorization: X-Token")]
        Task<UserWebFontDomainResponse> CreateUserWebFont(
            [Body] CreateUserWebFontRequest createRequest,
            [AliasAs("output")] string output = "medium",
            CancellationToken cancellationToken =
                default(CancellationToken)
        );

        /// <summary>
        /// fontIds goes out as one query string named fontIDs, so the caller joins any list of ids.
        /// </summary>
        [Get("/userUmbrellaItems/userWebfont/csscodes")]
        [Headers("Authorization: X-Token")]
        Task<GetUserWebFontCssCodesResponse> GetWebFontCssCodes(
            [AliasAs("fontIDs")] string fontIds,
            [AliasAs("output")] string output = "full",
            CancellationToken cancellationToken =
                default(CancellationToken));
    }
}
