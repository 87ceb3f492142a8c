/*
 * Keeps the filter node tree in memory and in the local database. The remote load asks the common
 * service for the node list and queues each top-level data object as pending. The update step
 * takes those pending objects, walks each nested tree and upserts one flat row per node keyed by
 * Id, with its parent's Id. Loading from the local database rebuilds the tree from those rows,
 * filling FilterNodes, the root list ChildNodes, and each node's paths, level and parent link.
 * Lookups by slug or slug path read only that rebuilt state, so they find nothing until a local
 * load has run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Solrelio.API;
using Solrelio.API.Common.DataObjects.Common;
using Solrelio.API.Services.CommonService;
using Solrelio.Data.Common.Collections;
using Solrelio.Data.Common.Models;
using Solrelio.Data.Common.Models.Common;
using Solrelio.Data.Extensions;
using Solrelio.Data.Services;
using ServiceStack.OrmLite;

namespace Solrelio.Data.Collections
{
    public sealed class FilterNodesCollection : AbstractRemoteCollection<FilterNode, FilterNodeDataObject>, IFilterNodeTreeBranch
    {
        #region Constants
        /// <summary>
        /// Identifier handed to the base collection; it equals the class name.
        /// </summary>
        private const string COLLECTION_META_ID = nameof(FilterNodesCollection);
        #endregion

        #region Constructor
        public FilterNodesCollection(IDataService dataService) : base(dataService, COLLECTION_META_ID)
        { }
        #endregion

        #region Fields

        /// <summary>
        /// Exposes the flat index, so enumeration yields every loaded node, not only the roots, in
        /// dictionary order.
        /// </summary>
        protected override IEnumerable<FilterNode> InternalEnumerable => this.FilterNodes.Values;

        #region Properties

        /// <summary>
        /// Flat index of loaded nodes by Id, including nodes whose parent was not loaded and which
        /// therefore hang in no tree.
        /// </summary>
        public Dictionary<string, FilterNode> FilterNodes { get; } = new Dictionary<string, FilterNode>();

        /// <summary>
        /// Root nodes only, those with no ParentId; this is the branch that FindBySlug searches.
        /// </summary>
        public List<FilterNode> ChildNodes { get; } = new List<FilterNode>();

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Scans all nodes, not only roots, comparing the dotted slug path built at load time; e.g.
        /// "men.shoes" matches a node slugged "shoes" under a root slugged "men". Returns
        /// defaultNode when nothing matches; a null, empty or whitespace path throws.
        /// </summary>
        public FilterNode FindBySlugPath(string slugPath, FilterNode defaultNode = null)
        {
            if (String.IsNullOrWhiteSpace(slugPath))
            {
                throw new ArgumentOutOfRangeException(nameof(slugPath), "SlugPath must be specified.");
            }

            return this.FilterNodes.Values.FirstOrDefault(node => node.SlugPath == slugPath) ?? defaultNode;
        }

        #region AbstractRemoteCollection Abstracts

        protected override async Task<long?> LoadDataFromRemoteApi(IApiClient apiClient, CancellationToken cancellationToken)
        {
            try
            {
                var response = await ApiClient.ApiCall(() => apiClient.CommonService.ListFilterNodes(null, 0, "full", cancellationToken)).ConfigureAwait(false);

                // Only top-level objects are queued; their nested FilterNodes travel inside them
                // and are flattened when saved.
                foreach (var dataObject in response.FilterNodes)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    AddPendingDataObject(dataObject);
                }

                // No timestamp is read from the response, so null is returned as the last
                // timestamp.
                return null;
            }
            catch (OperationCanceledException)
            {
                // On cancellation FilterNodes and ChildNodes are emptied before the exception is
                // rethrown.
                InvalidateInternalCollections();
                throw;
            }
        }

        protected override async Task UpdateLocalDatabaseWithPendingDataAsync(IDbConnection db, IEnumerable<FilterNodeDataObject> pendingDataObjects, CancellationToken cancellationToken)
        {
            foreach (var pendingDataObject in pendingDataObjects)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Each top-level object starts a recursion with no parent, so its row gets a null
                // ParentId and becomes a root on the next local load.
                await this.UpdateLocalDatabaseWithPendingDataAsync(db, null, pendingDataObject, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Depth-first: the node's row is upserted by Id before its children, and each child is
        /// built with this node's Id as ParentId. Rows for nodes the server no longer sends are not
        /// removed here.
        /// </summary>
        private async Task UpdateLocalDatabaseWithPendingDataAsync(IDbConnection db, FilterNode parentNode, FilterNodeDataObject dataObject, CancellationToken cancellationToken)
        {
            var filterNode = FilterNode.CreateFromDataObject(dataObject, parentNode?.Id);
            await db.InsertOrUpdateExistingAsync(filterNode, m => m.Id == filterNode.Id, cancellationToken)
                    .ConfigureAwait(false);

            foreach (var child in dataObject.FilterNodes)
            {
                cancellationToken.ThrowIfCancellationRequested();
                await this.UpdateLocalDatabaseWithPendingDataAsync(db, filterNode, child, cancellationToken).ConfigureAwait(false);
            }
        }

        protected override DateTime? ComputeRefreshTimestamp(long? lastTimestamp)
        {
            // lastTimestamp is ignored; the collection expires a fixed seven days after the
            // current local time, e.g. a load on a Monday refreshes the next Monday.
            const int FILTER_NODES_COLLECTION_EXPIRATION_IN_DAYS = 7;

            return DateTime.Now.AddDays(FILTER_NODES_COLLECTION_EXPIRATION_IN_DAYS);
        }

        protected override async Task LoadCollectionFromLocalDatabaseAsync(IDbConnection db, CancellationToken cancellationToken)
        {
            // Both structures are cleared first so a reload neither keeps stale nodes nor adds
            // roots twice.
            InvalidateInternalCollections();

            // Only rows whose RecordState is Available are read; the rest stay out of both the
            // index and the tree.
            var nodes = await db.SelectAsync<FilterNode>(m => m.RecordState == (int)ModelBase.RecordStates.Available, cancellationToken).ConfigureAwait(false);

            nodes.ForEach(fn =>
            {
                // Indexer assignment, so a duplicate Id keeps the last row instead of throwing.
                this.FilterNodes[fn.Id] = fn;
            });

            // Nodes are visited by depth, so each parent is visited before its children whatever
            // the row order, since a child reads its parent's Path and Level.
            int Depth(FilterNode fn) => fn.ParentId != null && this.FilterNodes.TryGetValue(fn.ParentId, out var parent) ? Depth(parent) + 1 : 0;
            foreach (var node in this.FilterNodes.Values.OrderBy(Depth))
            {
                // Roots get Level -1, so their direct children sit at level 0; a root's Path is
                // its Id and its SlugPath its Slug.
                if (node.ParentId == null)
                {
                    this.ChildNodes.Add(node);
                    node.Path = node.Id;
                    node.SlugPath = node.Slug;
                    node.Level = -1;
                }
                else if (this.FilterNodes.ContainsKey(node.ParentId))
                {
                    // A node whose parent is missing from the index matches neither branch and
                    // stays out of the tree, with no Path, SlugPath or Level set here.
                    var parentNode = this.FilterNodes[node.ParentId];
                    if (parentNode.ChildNodes == null)
                    {
                        parentNode.ChildNodes = new List<FilterNode>();
                    }

                    // Paths join ancestors with dots, e.g. root Id "r" with child Id "c" gives
                    // Path "r.c", and slugs "men" and "shoes" give SlugPath "men.shoes" at Level
                    // 0.
                    node.Path = $"{parentNode.Path}.{node.Id}";
                    node.SlugPath = $"{parentNode.SlugPath}.{node.Slug}";
                    node.Level = parentNode.Level + 1;
                    // Checked before this node is added to the parent below, so it reads the
                    // parent's state as it was before this child.
                    node.IsFirstChild = (parentNode.HasChildNodes == false);

                    parentNode.ChildNodes.Add(node);
                    node.ParentNode = parentNode;
                }
            }
        }

        private void InvalidateInternalCollections()
        {
            this.FilterNodes.Clear();
            this.ChildNodes.Clear();
        }

        protected override void EnsureDatabaseTablesExists(IDbConnection db)
        {
            // Creates the FilterNode table when absent and leaves an existing one as it is.
            db.CreateTableIfNotExists<FilterNode>();
        }

        #endregion

        #endregion
    }

    public static class FilterNodesCollectionExtension
    {
        #region Methods

        /// <summary>
        /// Searches only the branch's direct ChildNodes, one level deep; null ChildNodes gives
        /// defaultNode, and a blank slug throws.
        /// </summary>
        public static FilterNode FindBySlug(this IFilterNodeTreeBranch branch, string slug, FilterNode defaultNode = null)
        {
            if (String.IsNullOrWhiteSpace(slug))
            {
                throw new ArgumentOutOfRangeException(nameof(slug), "Slug must be specified.");
            }

            return branch.ChildNodes?.FirstOrDefault(node => node.Slug == slug) ?? defaultNode;
        }

        #endregion
    }

    public static class ApplicationDataServiceExtensions
    {
        #region Methods

        /// <summary>
        /// Both helpers forward to the service's FilterNodes collection and keep its rules.
        /// </summary>
        public static FilterNode FindFilterNodeBySlug(this ApplicationDataService dataService, string slug, FilterNode defaultNode = null)
        {
            return dataService.FilterNodes.FindBySlug(slug, defaultNode);
        }

        public static FilterNode FindFilterNodeBySlugPath(this ApplicationDataService dataService, string slugPath, FilterNode defaultNode = null)
        {
            return dataService.FilterNodes.FindBySlugPath(slugPath, defaultNode);
        }

        #endregion
    }
}
