using Solrelio.UI.Common.Support;

namespace Solrelio.UI.Common.ViewModels
{

    /// <summary>
    /// A tag/keyword for a font family item
    /// </summary>
    public sealed class KeywordViewModel
    {

        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string Id { get; }

        /// <summary>
        /// Gets the keyword.
        /// </summary>
        /// <value>
        /// The keyword.
        /// </value>
        public string Keyword { get; }

        /// <summary>
        /// Gets the search information.
        /// </summary>
        /// <value>
        /// The search information.
        /// </value>
        public SearchInfo SearchInfo { get; }

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="KeywordViewModel"/> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="keyword">The keyword.</param>
        public KeywordViewModel(string id, string keyword)
        {
            Id      = id;
            Keyword = keyword;
            // Keyword searches carry the id as well as the text, unlike author searches, which use
            // the name alone.
            SearchInfo = new SearchInfo(Keyword, "tag", Id);
        }

        #endregion

    }

}
