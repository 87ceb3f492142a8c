/*
 * Gives the sort orders as string constants.
 */
namespace Solrelio.API.Common.DataObjects.Common
{
    public static class SortingTypes
    {
        /// <summary>
        /// Default is null, so choosing Default passes no sort value at all.
        /// </summary>
        public const string Default = null;
        public const string Alphabetical = "az";
        public const string Random = "random";
        public const string ReleaseDate = "release-date";
        public const string PublishDate = "publish-date";
        public const string Newest = "newest";
        public const string Oldest = "oldest";
        /// <summary>
        /// ListOrder is "sort-order", which differs from the constant's name.
        /// </summary>
        public const string ListOrder = "sort-order";
    }
}
