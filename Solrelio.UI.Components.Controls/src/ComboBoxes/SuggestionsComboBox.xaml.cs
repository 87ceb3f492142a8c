using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Belvodex.Commons.Wpf;
using Solrelio.Data.Common;
using Solrelio.UI.Common.Support;

namespace Solrelio.UI.Components.Controls.ComboBoxes
{
    /// <summary>
    /// Interaktionslogik für SuggestionsComboBox.xaml
    /// </summary>
    public partial class SuggestionsComboBox : UserControl, INotifyPropertyChanged
    {
        #region Constants

        /// <summary>
        /// Upper limit of accepted suggestions per group in one filter pass. The "Search All" item
        /// is not counted.
        /// </summary>
        private const int MAX_ITEMS_IN_GROUP = 10;

        #endregion

        #region Fields

        public static readonly DependencyProperty SearchTextProperty
            = DependencyProperty.Register(nameof(SearchText), typeof(string),
                typeof(SuggestionsComboBox),
                new FrameworkPropertyMetadata(null, SearchText_PropertyChanged));

        public static readonly DependencyProperty PlaceholderTextProperty
            = DependencyProperty.Register(nameof(PlaceholderText), typeof(string),
                typeof(SuggestionsComboBox),
                new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty ItemsSourceProperty
            = DependencyProperty.Register(nameof(ItemsSource), typeof(IList),
                typeof(SuggestionsComboBox),
                new FrameworkPropertyMetadata(null, ItemsSource_PropertyChanged));

        public static readonly DependencyProperty CommandProperty
            = DependencyProperty.Register(nameof(Command), typeof(ICommand),
                typeof(SuggestionsComboBox),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Per-pass filter state, keyed by GroupName. It must be cleared before every refresh,
        /// because the filter only ever adds to it.
        /// </summary>
        private readonly Dictionary<string, int>
            _numAcceptedItems = new Dictionary<string, int>();

        /// <summary>
        /// "GroupName/Text" keys already accepted in the current pass, for example "Group/Text",
        /// used to drop duplicates.
        /// </summary>
        private readonly List<string>
            _filterFoundItems = new List<string>();

        private bool _isPlaceholderVisible = true;

        /// <summary>
        /// Cache the last value of the search text for the "Search All" item.
        /// </summary>
        private string _searchAllSearchText;

        /// <summary>
        /// Allow the refresh of the list only if the text in the combo box is changed in code-behind.
        /// </summary>
        /// <remarks>
        /// This is required in order to avoid to run the refresh when the end user types something.
        /// </remarks>
        private bool _isRefreshAllowed;

        #endregion

        #region Properties

        public string SearchText
        {
            get => (string)GetValue(SearchTextProperty);
            set => SetValue(SearchTextProperty, value);
        }

        public string PlaceholderText
        {
            get => (string)GetValue(PlaceholderTextProperty);
            set => SetValue(PlaceholderTextProperty, value);
        }

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public bool IsPlaceholderVisible
        {
            get => _isPlaceholderVisible;
            protected set
            {
                _isPlaceholderVisible = value;

                RaiseNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Returns the list collection view which contains the contextual search suggestions that are displayed.
        /// </summary>
        private ListCollectionView ListCollectionView
        {
            get => PART_ComboBox.ItemsSource as ListCollectionView;
        }

        private TextBox EditableTextBox
        {
            get => PART_ComboBox.Template.FindName("PART_EditableTextBox", PART_ComboBox) as TextBox;
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructors

        public SuggestionsComboBox()
        {
            InitializeComponent();

            PART_ComboBox.KeyUp
                += ComboBox_KeyUp;

            PART_ComboBox.GotFocus
                += (sender, args) =>
                {
                    DeterminePlaceholderVisibility((sender as ComboBox)?.Text);
                };

            PART_ComboBox.LostFocus
                += (sender, args) =>
                {
                    DeterminePlaceholderVisibility((sender as ComboBox)?.Text);
                };

            // Typing enables refreshing; changing the selection disables it again, so text copied
            // from a selected item does not re-filter the list.
            PART_ComboBox.PreviewTextInput
                += (sender, args) =>
                {
                    _isRefreshAllowed = true;
                };

            PART_ComboBox.SelectionChanged
                += (sender, args) =>
                {
                    _isRefreshAllowed = false;
                };
        }

        #endregion

        #region Helper

        private void DeterminePlaceholderVisibility(string searchText)
        {
            if (!string.IsNullOrEmpty(searchText))
            {
                PART_PlaceholderText.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Hidden rather than Collapsed keeps the placeholder's layout space while the
                // empty box has focus.
                PART_PlaceholderText.Visibility = PART_ComboBox.IsFocused
                    ? Visibility.Hidden
                    : Visibility.Visible;
            }
        }

        private void ComboBox_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    // Handled only when the command actually ran.
                    e.Handled = OnSearchSubmitted();
                    break;
                case Key.Escape:
                    PART_ComboBox.Text = string.Empty;
                    PART_ComboBox.ClearFocus();
                    e.Handled = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Stateful filter: the result for one item depends on the items already accepted in the
        /// same pass. With an empty search text nothing is accepted.
        /// </summary>
        private bool ListCollectionView_FilterDelegate(object item)
        {
            ISuggestableItem suggestableItem = item as ISuggestableItem;

            if (suggestableItem != null && !string.IsNullOrEmpty(SearchText))
            {
                int numAccepted = _numAcceptedItems.ContainsKey(suggestableItem.GroupName)
                    ? _numAcceptedItems[suggestableItem.GroupName]
                    : 0;

                // "Search All" is accepted only once its group already has an accepted item. It
                // neither raises the count nor is checked for duplicates, and it remembers the
                // search text for a later submit.
                if (suggestableItem.IsSearchAllItem && numAccepted > 0)
                {
                    // Always accept the item which suggests a "Search All".
                    _searchAllSearchText = SearchText;

                    return true;
                }
                else if (numAccepted >= MAX_ITEMS_IN_GROUP)
                {
                    // Stop accepting more items for this group as the maximum number was reached already.
                    return false;
                }

                // Allow each text only once per group.
                string key = suggestableItem.GroupName + '/' + suggestableItem.Text;

                // Linear lookup over the keys accepted in this pass.
                if (_filterFoundItems.Contains(key))
                {
                    // Ignore the duplicated item.
                    return false;
                }

                CompareInfo compareInfo = CultureInfo.InvariantCulture.CompareInfo;

                // Find items whose text contains the search text.
                string searchText = SearchText?.ToLower();
                string suggestedText = suggestableItem.Text?.ToLower();

                if (suggestedText != null
                    && compareInfo.IndexOf(suggestedText, searchText, CompareOptions.IgnoreNonSpace) > -1)
                {
                    _filterFoundItems.Add(key);

                    _numAcceptedItems[suggestableItem.GroupName] = numAccepted + 1;

                    return true;
                }
            }

            return false;
        }

        protected void OnSearchTextChanged(string searchText)
        {
            DeterminePlaceholderVisibility(searchText);

            // A null search text also drops the current selection.
            if (searchText == null)
            {
                PART_ComboBox.SelectedItem = null;
            }

            // Refresh the suggestion list only if the binding to the searched text property was changed (meaning
            // "manually") if the end user is typing something in the combo box. Otherwise, when a selection is
            // changed, then the selection would jump because of the search text is updated with the selected
            // item.
            if (_isRefreshAllowed)
            {
                RefreshListCollectionView();

                // Opens the drop-down only when the filter left at least one item; with no view
                // the comparison is false.
                PART_ComboBox.IsDropDownOpen = ListCollectionView?.Count > 0;

                // Move the carret always behind the search string text.
                EditableTextBox?.Select(searchText?.Length ?? 0, 0);
            }
        }

        /// <summary>
        /// Submits one of three parameters: a SearchInfo with the typed text, the selected
        /// suggestion itself, or a SearchInfo with the cached text and type for "Search All".
        /// Returns true only when the command executed. With requireSelectedItem and nothing
        /// selected, nothing changes.
        /// </summary>
        protected bool OnSearchSubmitted(bool requireSelectedItem = false)
        {
            string searchText = PART_ComboBox.Text;
            object parameter = new SearchInfo(PART_ComboBox.Text);

            ISuggestableItem suggestableItem = PART_ComboBox.SelectedItem as ISuggestableItem;

            if (suggestableItem != null)
            {
                // The end use has selected an item with his keyboard.
                if (!suggestableItem.IsSearchAllItem)
                {
                    // The selected item is expected to be a valid result from the remote server query, trigger a
                    // search for the indicated item.
                    parameter = suggestableItem;

                    searchText = suggestableItem.Text;
                }
                else
                {
                    // The selected item is the "Search All" item, therefore, search for the cached search text
                    // limited to the type of the item.
                    parameter = new SearchInfo(_searchAllSearchText, suggestableItem.Type);
                }
            }
            else if (requireSelectedItem)
            {
                return false;
            }

            // Cleared before Text is written, so the assignment below cannot refresh and reopen
            // the suggestions.
            _isRefreshAllowed = false;

            PART_ComboBox.ClearFocus();
            PART_ComboBox.Text = searchText;

            if (Command?.CanExecute(parameter) == true)
            {
                Command.Execute(parameter);

                return true;
            }

            return false;
        }

        protected void RefreshListCollectionView()
        {
            // The filter accumulates counts and keys, so they must be reset before Refresh, not
            // after it.
            _searchAllSearchText = null;
            _numAcceptedItems.Clear();
            _filterFoundItems.Clear();

            ListCollectionView?.Refresh();
        }

        #endregion

        #region Event Invokers

        protected void RaiseNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Event Handlers

        private static void SearchText_PropertyChanged(DependencyObject depObject,
            DependencyPropertyChangedEventArgs eventArgs)
        {
            if (depObject is SuggestionsComboBox control)
            {
                control.OnSearchTextChanged(eventArgs.NewValue as string);
            }
        }

        private void ComboBoxItem_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;

            if (textBlock != null)
            {
                // The clicked text is taken first; for "Search All" it is replaced by the cached
                // search text. The submit then requires a selected item. Refreshing is turned off
                // first, as a refresh would re-filter the list and reset the cached search text.
                _isRefreshAllowed = false;
                SearchText = textBlock.Text;

                ISuggestableItem suggestableItem = textBlock.Tag as ISuggestableItem;

                if (suggestableItem != null)
                {
                    PART_ComboBox.SelectedItem = suggestableItem;

                    if (suggestableItem.IsSearchAllItem)
                    {
                        SearchText = _searchAllSearchText;
                    }
                }

                OnSearchSubmitted(true);
            }
        }

        private static void ItemsSource_PropertyChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (depObject is SuggestionsComboBox control)
            {
                if (eventArgs.NewValue is IList items)
                {
                    // Live shaping re-evaluates the filter, sort and groups when item properties
                    // change. The sort orders items by group, then puts "Search All" after the
                    // regular items (false before true), then orders by text.
                    ListCollectionView itemsView = new ListCollectionView(items)
                    {
                        IsLiveFiltering = true,
                        IsLiveSorting = true,
                        IsLiveGrouping = true,

                        Filter = control.ListCollectionView_FilterDelegate
                    };

                    itemsView.SortDescriptions.Add(new SortDescription("GroupName", ListSortDirection.Ascending));
                    itemsView.SortDescriptions.Add(new SortDescription("IsSearchAllItem", ListSortDirection.Ascending));
                    itemsView.SortDescriptions.Add(new SortDescription("Text", ListSortDirection.Ascending));

                    itemsView.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));

                    control.PART_ComboBox.ItemsSource = itemsView;
                }
                else
                {
                    // Any value that is not an IList leaves the combo box without items.
                    control.PART_ComboBox.ItemsSource = null;
                }
            }
        }

        #endregion
    }
}
