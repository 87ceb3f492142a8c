/*
 * Holds the settings a fonts browser page starts with: an optional search description, logged when
 * supplied, and a list of filter nodes that starts empty.
 */
using System.Collections.Generic;
using Solrelio.Data.Common.Models.Common;
using Solrelio.UI.Common.Support;
using log4net;

namespace Solrelio.UI.Pages.Store
{
    public sealed class FontsBrowserPageConfiguration
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof (FontsBrowserPageConfiguration));

        public FontsBrowserPageConfiguration(SearchInfo? searchInfo = null)
        {
            if (searchInfo != null)
            {
                SearchInfo = searchInfo;
                Logger.DebugFormat("Search info: {0}", searchInfo);
            }
        }

        public SearchInfo? SearchInfo { get; }

        /// <summary>
        /// True exactly when a non-null search info was passed to the constructor.
        /// </summary>
        public bool IsSearch => SearchInfo != null;

        public List<FilterNode> FilterNodes { get; } = new List<FilterNode>();
    }
}
