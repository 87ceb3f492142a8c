/*
 * Defines the filter tree node model, its node kinds and a set of well-known slugs. A FilterNode
 * is stored with its ParentId, while the tree links are Ignore-marked runtime fields that the
 * factory leaves unset and other code must fill. Those links are the parent, the children, the
 * path strings, the level and the first-child flag. The parent is held through a weak reference,
 * so a child does not keep its parent alive on its own.
 */
using System;
using System.Collections.Generic;
using Solrelio.API.Common.DataObjects.Common;
using Solrelio.Data.Common.Collections;
using ServiceStack.DataAnnotations;

namespace Solrelio.Data.Common.Models.Common
{
    //-------------------------------------------------------------------------

    public enum FilterNodeTypes
    {
        /// <summary>
        /// The factory casts the data object's integer Type directly to this enum, so these numbers
        /// must match the values the data uses. An unlisted number still casts without error.
        /// </summary>
        MainCategoryNode  = -1,
        HeadingNode       = 0,
        FilteringNode     = 1,
    }

    //---------------------------------------------------------------------

    public static class FilterNodeSlugs
    {
        /// <summary>
        /// Slugs form a dotted hierarchy: a root slug such as category prefixes its children, as in
        /// category.serif.
        /// </summary>
        public const string ROOT_CATEGORY = "category";
        public const string CATEGORY_SERIF = "category.serif";
        public const string CATEGORY_SANS_SERIF = "category.sans";
        public const string CATEGORY_SLAB = "category.slab";
        public const string CATEGORY_SCRIPT = "category.script";
        public const string CATEGORY_DISPLAY = "category.display";

        public const string ROOT_PROPORTIONS = "proportions";

        public const string ROOT_INTENDED_USE = "intendedSize";
        
        public const string ROOT_FEATURES = "features";

        public const string ROOT_LANGUAGE_SUPPORT = "languageSupport";

        public const string ROOT_PROMO = "promo";
        public const string PROMO_NEWEST = "promo.newest";
        public const string PROMO_BESTSELLERS = "promo.bestsellers";
        public const string PROMO_WELL_KEPT_SECRETS = "promo.wellkeptsecrets";
    }

    //---------------------------------------------------------------------
    
    [Alias("FilterNodes")]
    public sealed class FilterNode : ModelBase, IFilterNodeTreeBranch, IFilterNodeRef
    {
        //---------------------------------------------------------------------

        private WeakReference<FilterNode> _weakParentNode;

        //---------------------------------------------------------------------

        public string ParentId { get; set; }

        public string Slug { get; set; }

        public string ApiId { get; set; }

        public string Name { get; set; }

        public string TagName { get; set; }

        public FilterNodeTypes Type { get; set; }

        public int SortOrder { get; set; }

        public bool IsCommon { get; set; }

        //---------------------------------------------------------------------
        
        [Ignore]
        public FilterNode ParentNode
        {
            // Returns null both when no parent was set and when the referenced parent has been
            // collected, so callers cannot tell these two cases apart.
            get
            {
                FilterNode parent;

                if (_weakParentNode != null && _weakParentNode.TryGetTarget(out parent))
                    return parent;

                return null;
            }
            set
            {
                // Null clears the link. Any other value is wrapped in a new weak reference, so the
                // node does not keep its parent reachable.
                _weakParentNode = value != null ? new WeakReference<FilterNode>(value) : null;
            }
        }

        //---------------------------------------------------------------------

        [Ignore]
        public List<FilterNode> ChildNodes { get; set; }

        /// <summary>
        /// Treats a null ChildNodes list the same as an empty one.
        /// </summary>
        [Ignore]
        public bool HasChildNodes => (ChildNodes?.Count ?? 0) > 0;

        //---------------------------------------------------------------------

        [Ignore]
        public string Path { get; set; }

        [Ignore]
        public string SlugPath { get; set; }

        [Ignore]
        public bool IsFirstChild { get; set; }

        [Ignore]
        public int Level { get; set; }

        //---------------------------------------------------------------------

        public static FilterNode CreateFromDataObject(FilterNodeDataObject dataObject, string parentId = null)
        {
            // Only the stored fields are filled, and ParentNode, ChildNodes, Path, SlugPath,
            // IsFirstChild and Level stay at their defaults. ParentId comes from the argument
            // rather than the data object and is null when omitted.
            return new FilterNode
            {
                Id = dataObject.Id,
                RecordState = dataObject.RecordState,

                ParentId = parentId,
                Slug = dataObject.Slug,
                ApiId = dataObject.ApiId,

                Name = dataObject.Name,
                TagName = dataObject.TagName,
                Type = (FilterNodeTypes)dataObject.Type,
                SortOrder = dataObject.SortOrder,
                IsCommon = dataObject.IsCommon
            };
        }

        public override string ToString()
        {
            return base.ToString() + ", " +
                   $"{nameof(ParentId)}: {ParentId}, {nameof(Slug)}: {Slug}, {nameof(ApiId)}: {ApiId}, " +
                   $"{nameof(Name)}: {Name}, {nameof(TagName)}: {TagName}, {nameof(Type)}: {Type}, {nameof(SortOrder)}: {SortOrder}, " + 
                   $"{nameof(IsCommon)}: {IsCommon}";
        }
    }
}
