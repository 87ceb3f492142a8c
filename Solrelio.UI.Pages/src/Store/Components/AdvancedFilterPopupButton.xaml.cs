using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Belvodex.MVVM.Core;
using Solrelio.UI.Pages.Store.ViewModels;

namespace Solrelio.UI.Pages.Store.Components
{
    public partial class AdvancedFilterPopupButton : UserControl
    {
        /// <summary>
        /// Popup max height is window height minus this value.
        /// </summary>
        public static readonly double PopupVerticalOffset = 200; // Distance from the bottom of the app window that the popup max height should respect.
        public static readonly double PopupSidebarWidth = 100;
        public static readonly GridLength PopupSidebarColumnLength = new GridLength(PopupSidebarWidth);

        private FilterNodeViewModel _activeSidebarNode;
        private bool _wasPopupProperlyClosed = true;

        #region Dependency Properties

        // ReSharper disable InconsistentNaming
        // @formatter:off
        /// <summary>
        /// Gets or sets the filter nodes.
        /// </summary>
        public static DependencyProperty FilterNodesProperty = DependencyProperty.Register(nameof(FilterNodes), typeof(IEnumerable<FilterNodeViewModel>), typeof(AdvancedFilterPopupButton), 
            new FrameworkPropertyMetadata(null, FilterNodesProperty_OnPropertyChanged));
        
        /// <summary>
        /// Gets or sets the icon glyph.
        /// </summary>
        public static DependencyProperty IconGlyphProperty = DependencyProperty.Register(nameof(IconGlyph), typeof(string), typeof(AdvancedFilterPopupButton), 
            new FrameworkPropertyMetadata(null, null));
        
        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        public static DependencyProperty CaptionProperty = DependencyProperty.Register(nameof(Caption), typeof(string), typeof(AdvancedFilterPopupButton), 
            new FrameworkPropertyMetadata(null, null));
        
        /// <summary>
        /// Gets or sets the refresh command.
        /// </summary>
        public static DependencyProperty RefreshCommandProperty = DependencyProperty.Register(nameof(RefreshCommand), typeof(ICommand), typeof(AdvancedFilterPopupButton), 
            new FrameworkPropertyMetadata(null, null));
        // @formatter:on
        // ReSharper restore InconsistentNaming

        #endregion

        /// <summary>
        /// Gets or sets the filter nodes of the filter popup.
        /// </summary>
        public IEnumerable<FilterNodeViewModel> FilterNodes
        {
            get { return (IEnumerable<FilterNodeViewModel>)GetValue(FilterNodesProperty); }
            set { SetValue(FilterNodesProperty, value); }
        }

        /// <summary>
        /// Gets or sets the icon glyph.
        /// </summary>
        public string IconGlyph
        {
            get { return (string)GetValue(IconGlyphProperty); }
            set { SetValue(IconGlyphProperty, value); }
        }

        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the refresh command.
        /// </summary>
        public ICommand RefreshCommand
        {
            get { return (ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }

        /// <summary>
        /// Sidebar group whose descendants fill the main list; assigning null keeps the current
        /// node.
        /// </summary>
        public FilterNodeViewModel ActiveSidebarNode
        {
            get { return _activeSidebarNode; }
            set
            {
                // Don't allow value to be set to null.
                if (Equals(_activeSidebarNode, value ?? _activeSidebarNode))
                {
                    return;
                }

                _activeSidebarNode = value ?? _activeSidebarNode;
                
                foreach (var node in SidebarItemsSource)
                {
                    node.IsSelected = Equals(node, _activeSidebarNode);
                }

                // Update main filter nodes items source with filter nodes for the given filter grouping.
                MainItemsSource.Clear();

                var firstChild = true;
                // Matching on Path plus "." picks descendants only, not the node itself or
                // siblings sharing a prefix.
                var children = FilterNodes.Where(fn => fn.Path.StartsWith(_activeSidebarNode.Path + ".")).ToList();
                foreach (var filterNode in children)
                {
                    // Headings with no children would show a bare title, so they are skipped.
                    if (filterNode.IsHeading && !filterNode.HasChildNodes)
                    {
                        continue;
                    }

                    // Add the most common filtering node if it exists.
                    if (filterNode.IsHeading && filterNode.IsCommon)
                    {
                        // Common descendants are listed under a "Most Common" heading and again in
                        // their normal place, so one node instance appears twice.
                        var commonChildren = children.Where(fn => fn.Path.StartsWith(filterNode.Path + ".") && fn.IsCommon).ToList();
                        if (commonChildren.Count > 0)
                        {
                            MainItemsSource.Add(new FilterNodeViewModel("Most Common")
                            {
                                IsFirstChild = firstChild
                            });
                            foreach (var commonChild in commonChildren)
                            {
                                MainItemsSource.Add(commonChild);
                            }

                            firstChild = false;
                        }
                    }

                    // Only the first added entry gets IsFirstChild true, whether a "Most Common"
                    // heading or a node.
                    filterNode.IsFirstChild = firstChild;
                    MainItemsSource.Add(filterNode);
                    firstChild = false;
                }

                // A new group starts at the top rather than at the previous group's scroll
                // position.
                PART_MainScrollViewer.ScrollToTop();
            }
        }

        public ObservableCollection<FilterNodeViewModel> SidebarItemsSource { get; } = new ObservableCollection<FilterNodeViewModel>();
        public ObservableCollection<FilterNodeViewModel> MainItemsSource { get; } = new ObservableCollection<FilterNodeViewModel>();

        public AdvancedFilterPopupButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closes the popup if it is still open.
        /// </summary>
        public void ClosePopup()
        {
            if (!_wasPopupProperlyClosed)
            {
                PART_Popup.IsOpen = false;
                _wasPopupProperlyClosed = true;
            }
        }

        #region Event handlers

        /// <summary>
        /// Occurs when the <see cref="FilterNodesProperty"/> property changed.
        /// </summary>
        private static void FilterNodesProperty_OnPropertyChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs eventArgs)
        {
            // Rebuilds both lists; the active node is cleared too, so the first node of the new
            // set becomes active and fills the main list.
            if (depObj is AdvancedFilterPopupButton popupButton)
            {
                // Update the current 'SidebarItemsSource'.
                popupButton.SidebarItemsSource.Clear();
                popupButton.MainItemsSource.Clear();
                popupButton._activeSidebarNode = null;
                if (eventArgs.NewValue is IEnumerable<FilterNodeViewModel> filterNodes)
                {
                    foreach (var node in filterNodes.Where(fn => fn.Level == 0))
                    {
                        popupButton.SidebarItemsSource.Add(node);

                        // Set the active sidebar item to the root filter node of the advanced filter.
                        if (popupButton.ActiveSidebarNode == null)
                        {
                            // Only the first level-0 node becomes active, and only while none was
                            // active before.
                            popupButton.ActiveSidebarNode = node;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens or closes the popup.
        /// </summary>
        private void ToggleButton_OnClick(object sender, RoutedEventArgs e)
        {
            // A click while open, or before Closed has fired, only closes; StaysOpen=false may
            // already close it on this click.
            if (PART_Popup.IsOpen || !_wasPopupProperlyClosed)
            {
                PART_Popup.IsOpen = false;
                return;
            }

            _wasPopupProperlyClosed = false;

            var window = Window.GetWindow(PART_Popup);
            if (window != null)
            {
                // Kept at 0 or more: a window under 200 high would give a negative max height,
                // which the framework rejects.
                PART_Popup.MaxHeight = Math.Max(0, window.ActualHeight - PopupVerticalOffset);
            }

            // Widens the popup by the sidebar and shifts it left by the sidebar width so the main
            // column sits under the button.
            PART_Popup.Width = ActualWidth + 18 + PopupSidebarWidth;
            PART_Popup.HorizontalOffset = -1 - PopupSidebarWidth;
            PART_Popup.IsOpen = true;
            // Set after opening so the opening click does not close the popup at once.
            PART_Popup.StaysOpen = false;
        }

        /// <summary>
        /// Occurs when the popup was closed.
        /// </summary>
        private void Popup_OnClosed(object sender, EventArgs e)
        {
            _wasPopupProperlyClosed = true;
            // Refresh with true after closing; checking a box sends false for an in-popup refresh.
            if (RefreshCommand?.CanExecute(true) ?? false)
            {
                RefreshCommand.Execute(true);
            }
        }

        /// <summary>
        /// Occurs when a filter node check-box was checked.
        /// </summary>
        private void FilterNodeCheckbox_OnChecked(object sender, RoutedEventArgs e)
        {
            if (RefreshCommand?.CanExecute(false) ?? false)
            {
                RefreshCommand.Execute(false);
            }
        }

        /// <summary>
        /// Occurs when a sidebar item was clicked.
        /// </summary>
        private void SidebarToggleButton_OnClick(object sender, RoutedEventArgs eventArgs)
        {
            if (sender is ToggleButton toggleButton && toggleButton.Tag is FilterNodeViewModel filterNode)
            {
                ActiveSidebarNode = filterNode;
            }
        }

        #endregion
    }
}
