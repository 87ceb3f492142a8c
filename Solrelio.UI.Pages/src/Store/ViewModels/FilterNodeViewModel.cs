/*
 * Wraps a filter tree node for display. It copies the node's identity and path data and derives
 * heading state, an indent margin and a display name from it. One constructor builds a stand-alone
 * heading from a name only, with no Path or ApiId. The other maps a FilterNode. Setting IsActive
 * to true stamps an ActivationOrder taken from a counter shared by all instances. Equality and
 * hashing use ApiId alone, so all name-only headings, whose ApiId is null, compare equal to one
 * another.
 */
using System;
using System.Windows;
using Belvodex.MVVM.Core;
using Solrelio.Data.Common.Collections;
using Solrelio.Data.Common.Models.Common;

namespace Solrelio.UI.Pages.Store.ViewModels
{
    public sealed class FilterNodeViewModel : AbstractViewModel, IFilterNodeRef
    {
        private const string NONE_NAME = "NONE";
        private const double LEVEL_OFFSET = 16;
        private const double HEADING_BOTTOM_MARGIN = 4;

        /// <summary>
        /// Shared by every instance and only ever incremented, so a later activation always gets a
        /// higher ActivationOrder than an earlier one.
        /// </summary>
        private static int _activationOrderIndex;

        private static readonly Thickness DefaultMargin = new Thickness(8, 0, 8, 0);

        private bool _isFirstChild;
        private bool _isActive;
        private bool _isSelected;
        private string _tagName;

        #region Binding Sources

        public string Id { get; }
        public string Path { get; }
        public string ApiId { get; }
        public string ParentSlugPath { get; }
        public string Slug { get; }
        public string SlugPath { get; }
        public string Name { get; }

        public string TagName
        {
            // Falls back to Name when no tag is set. The mapping constructor stores blank tag
            // names as null so that they reach this fallback.
            get { return _tagName ?? Name; }
            set
            {
                _tagName = value;
                RaiseNotifyPropertyChanged("TagName");
            }
        }

        public bool IsHeading { get; }
        public bool IsFiltering { get; }
        public bool IsCommon { get; }

        public bool IsFirstChild
        {
            get { return _isFirstChild; }
            set
            {
                _isFirstChild = value;
                RaiseNotifyPropertyChanged("IsFirstChild");
            }
        }

        public bool HasChildNodes { get; }
        public int Level { get; }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (value)
                {
                    // Only activation stamps a new order. Deactivating keeps the last
                    // ActivationOrder value.
                    ActivationOrder = ++_activationOrderIndex;
                }

                _isActive = value;
                RaiseNotifyPropertyChanged("IsActive");
            }
        }

        public int ActivationOrder { get; private set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaiseNotifyPropertyChanged("IsSelected");
            }
        }

        #endregion

        public Thickness Margin { get; } = DefaultMargin;

        public FilterNodeViewModel(string name, bool isHeading = true)
        {
            Name = name;
            IsHeading = isHeading;
            // A name-only node claims to have children, so code that skips childless headings
            // still shows it.
            HasChildNodes = isHeading;
            Margin = new Thickness(DefaultMargin.Left, DefaultMargin.Top, DefaultMargin.Right, DefaultMargin.Bottom + HEADING_BOTTOM_MARGIN);
        }

        public FilterNodeViewModel(FilterNode filterNode)
        {
            Margin = DefaultMargin;

            Id = filterNode.Id;
            Path = filterNode.Path;
            ApiId = filterNode.ApiId;
            ParentSlugPath = filterNode.ParentNode?.SlugPath;
            Slug = filterNode.Slug;
            SlugPath = filterNode.SlugPath;
            Name = filterNode.Name;
            TagName = !string.IsNullOrWhiteSpace(filterNode.TagName) ? filterNode.TagName : null;
            IsFiltering = filterNode.Type == FilterNodeTypes.FilteringNode;
            IsCommon = filterNode.IsCommon;
            IsHeading = filterNode.Type == FilterNodeTypes.HeadingNode || filterNode.HasChildNodes; // If it is a filtering parent it needs to function like a heading.
            IsFirstChild = filterNode.IsFirstChild;
            // A null ChildNodes list counts as no children, because the lifted comparison null > 0
            // is false.
            HasChildNodes = filterNode.ChildNodes?.Count > 0;
            Level = filterNode.Level;

            var parentNode = filterNode.ParentNode;
            // Level-0 nodes whose parent's SlugPath is "category" become headings even when they
            // have no children.
            if (parentNode?.SlugPath == "category" && filterNode.Level == 0)
            {
                IsHeading = true;
            }

            // Children of a filtering parent that has children are indented by Level * 16. For
            // example, Level 2 gives a left margin of 8 + 32 = 40 and no extra bottom margin.
            if (parentNode != null && parentNode.Type == FilterNodeTypes.FilteringNode && parentNode.HasChildNodes)
            {
                Margin = new Thickness(DefaultMargin.Left + (filterNode.Level * LEVEL_OFFSET), 0, DefaultMargin.Right, 0);
            }
            else if (IsHeading || (!IsHeading && HasChildNodes)) // If it is a heading or a filtering parent then the subheading margins should apply.
            {
                // Keeps the default sides and adds 4 below, for a bottom margin of 4.
                Margin = new Thickness(DefaultMargin.Left, DefaultMargin.Top, DefaultMargin.Right, DefaultMargin.Bottom + HEADING_BOTTOM_MARGIN);
            }

            // Should never show "NONE" as filter name.
            if (Name == NONE_NAME)
            {
                Name = null;
            }
        }

        public static FilterNodeViewModel Create(FilterNode filterNode)
        {
            return new FilterNodeViewModel(filterNode);
        }

        #region Equality

        private bool Equals(IFilterNodeRef other)
        {
            return string.Equals(ApiId, other.ApiId);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;

            // Only another FilterNodeViewModel can be equal. The comparison goes through the
            // IFilterNodeRef overload, which compares ApiId strings ordinally.
            return obj is FilterNodeViewModel other && Equals((IFilterNodeRef)other);
        }

        public override int GetHashCode()
        {
            // Agrees with Equals: a null ApiId hashes to 0, the same value as every other node
            // without an ApiId.
            return ApiId?.GetHashCode() ?? 0;
        }

        #endregion
    }
}
