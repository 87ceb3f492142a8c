/*
 * A button that shares one context menu across all its instances. The menu offers share actions
 * and, for a logged-in user, entries for adding the font family to a collection. The first
 * qualifying instance builds a static list of collection menu items and rebuilds it whenever the
 * session's user collections change. Each click rewrites the check marks and command parameters
 * for the clicked button's FontFamilyId and points the menu's DataContext at that button. Because
 * the items are shared, they hold the state of whichever button opened the menu last.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Belvodex.MVVM.Core;
using Solrelio.Auth;
using Solrelio.Auth.Collections;
using Solrelio.Services.Sharing;
using Solrelio.Support;
using Solrelio.UI.Common.ViewModels;
using SimpleInjector;
using Container = SimpleInjector.Container;

namespace Solrelio.UI.Components.Controls.Buttons
{
    /// <summary>
    /// Interaction logic for ContextMenuButton.xaml
    /// </summary>
    public partial class ContextMenuButton : UserControl, INotifyPropertyChanged
    {
        #region Private Static Fields

        /// <summary>
        /// Marks the "Create New Collection" item so UpdateCheckedStateOfUserCollections can tell
        /// it apart from items whose Tag is a collection view model.
        /// </summary>
        private const string NEW_COLLECTION_TAG = "new-collection";

        /// <summary>
        /// Synchronization object for the shared user collections items source
        /// </summary>
        private static readonly object UserCollectionsItemsSourceLock = new object();

        /// <summary>
        /// One menu for every instance, since the shared menu items can have only one parent.
        /// </summary>
        private static ContextMenu SharedContextMenu;

        #endregion Private Static Fields

        /// <summary>
        /// Resolved in the constructor only when an application container exists; otherwise it
        /// stays null.
        /// </summary>
        private readonly ISharingService _sharingService = null;
        /// <summary>
        /// Backing value for IsAddToCollectionAvailable. The constructor sets it to true for a
        /// logged-in session.
        /// </summary>
        private bool _isAddToCollectionAvailable = false;

        #region Public Dependency Properties

        public static readonly DependencyProperty ShareTextProperty = DependencyProperty.Register(
            $"{nameof(ShareText)}", typeof(string), typeof(ContextMenuButton), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty ShareUrlProperty = DependencyProperty.Register(
            $"{nameof(ShareUrl)}", typeof(string), typeof(ContextMenuButton), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty FontFamilyIdProperty = DependencyProperty.Register(
            $"{nameof(FontFamilyId)}", typeof(string), typeof(ContextMenuButton), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty IconGlyphProperty = DependencyProperty.Register(
            $"{nameof(IconGlyph)}", typeof(string), typeof(ContextMenuButton), new FrameworkPropertyMetadata("r"));

        public static readonly DependencyProperty DisableAddToCollectionProperty = DependencyProperty.Register(
            $"{nameof(DisableAddToCollection)}", typeof(bool), typeof(ContextMenuButton), new FrameworkPropertyMetadata(false));

        #endregion Public Dependency Properties

        #region Public CLR Properties

        #region PlusCode

        public string ShareText
        {
            get => (string) GetValue(ShareTextProperty);
            set => SetValue(ShareTextProperty, value);
        }

        public string ShareUrl
        {
            get => (string) GetValue(ShareUrlProperty);
            set => SetValue(ShareUrlProperty, value);
        }

        public string FontFamilyId
        {
            get => (string)GetValue(FontFamilyIdProperty);
            set => SetValue(FontFamilyIdProperty, value);
        }

        /// <summary>
        /// True only when the constructor enabled it and DisableAddToCollection is false at the
        /// time of reading. The second check matters because a DisableAddToCollection value set
        /// after construction never reaches the constructor's own check.
        /// </summary>
        public bool IsAddToCollectionAvailable
        {
            get
            {
                return _isAddToCollectionAvailable && !DisableAddToCollection;
            }
            set 
            {
                _isAddToCollectionAvailable = value;
                RaiseNotifyPropertyChanged();
            }
        }

        #endregion PlusCode

        #region Glyph String

        /// <summary>
        /// Holds the Icon Glyphs which is desired by end user
        /// </summary>
        public string IconGlyph
        {
            get => (string) GetValue(IconGlyphProperty);
            set => SetValue(IconGlyphProperty, value);
        }

        public bool DisableAddToCollection
        {
            get => (bool) GetValue(DisableAddToCollectionProperty);
            set => SetValue(DisableAddToCollectionProperty, value);
        }

        #endregion Glyph String

        /// <summary>
        /// Assigned only in the constructor, for a logged-in session with add-to-collection
        /// enabled; otherwise it is null.
        /// </summary>
        public UserCollectionsCollection UserCollections { get; }

        /// <summary>
        /// One list for all instances. EnsureUserCollectionsItemsSourceInitialized creates it once
        /// and RefreshUserCollectionsItemsSource rebuilds it in place. It stays null until a button
        /// is built for a logged-in session.
        /// </summary>
        public static ObservableCollection<FrameworkElement> UserCollectionsItemsSource { get; private set; } 

        /// <summary>
        /// Raised once the shared list is created; WPF listens to it for the menu's binding to the static property.
        /// </summary>
        public static event EventHandler UserCollectionsItemsSourceChanged;

        /// <summary>
        /// True only when there are at least two user collections. It reads UserCollections, so it
        /// expects the constructor to have assigned it.
        /// </summary>
        public bool IsUserCollectionsAvailable
        {
            get
            {
                return UserCollections.Count > 1;
            }
        }
        #region Commands

        /// <summary>
        /// Each read creates a new command instance wrapping ShareCommand_ExecuteAction.
        /// </summary>
        public ICommand ShareCommand =>
            new DelegatingCommand<ShareTypes>(ShareCommand_ExecuteAction);

        /// <summary>
        /// Handles the "Create Collection" Context menu item
        /// </summary>
        public ICommand CreateCollectionCommand => UserCollections.CreateCollectionCommand;

        /// <summary>
        /// The parameter pairs a collection id with a font family id. Menu items get (id, null)
        /// when built, and UpdateCheckedStateOfUserCollections fills in the font id when the menu
        /// opens.
        /// </summary>
        public ICommand ToggleCollectionCommand =>
            new DelegatingCommand<Tuple<string, string>>(ToggleCollectionCommand_ExecuteAction);

        #endregion Commands

        #endregion Public CLR Properties

        #region Constructors

        public ContextMenuButton()
        {
            InitializeComponent();
            // The first instance keeps its own menu as the shared one. Every later instance drops
            // its menu and attaches the shared one, so all buttons show the same items.
            PART_ContextMenuButton.ContextMenu = SharedContextMenu ?? (SharedContextMenu = PART_ContextMenuButton.ContextMenu);
            Container container = ApplicationContext.SharedContext?.Container;
            if (container != null)
            {
                _sharingService = container.GetInstance<ISharingService>();

                // DisableAddToCollection is read here during construction;
                // IsAddToCollectionAvailable checks it again on every read.
                var authSession = container.GetInstance<IAuthSession>() as ApplicationAuthSession;
                if (authSession.IsLoggedIn && !DisableAddToCollection)
                {
                    UserCollections = authSession.UserCollections;
                    EnsureUserCollectionsItemsSourceInitialized();
                    IsAddToCollectionAvailable = true;
                }
            }
        }

        /// <summary>
        /// Runs the one-time setup of the shared list. The null check inside the lock makes later
        /// instances return at once, so only the first qualifying instance builds the list and
        /// subscribes to CollectionChanged. That instance's Dispatcher and ToggleCollectionCommand
        /// are then used for every rebuild.
        /// </summary>
        private void EnsureUserCollectionsItemsSourceInitialized()
        {
            lock (UserCollections)
            {
                if (UserCollectionsItemsSource != null) return;

                UserCollectionsItemsSource = new ObservableCollection<FrameworkElement>();
                // The static property gives no per-instance change notification, so this static
                // event tells bindings to it that the list now exists.
                UserCollectionsItemsSourceChanged?.Invoke(null, EventArgs.Empty);
                // Registers UserCollectionsItemsSourceLock with WPF, which takes that lock
                // whenever it accesses the list for bindings.
                BindingOperations.EnableCollectionSynchronization(UserCollectionsItemsSource, UserCollectionsItemsSourceLock);

                RefreshUserCollectionsItemsSource();
                UserCollections.CollectionChanged +=
                    (sender, args) =>
                    {
                        RefreshUserCollectionsItemsSource();
                    };
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the rebuild on the dispatcher's thread and waits for it,
        /// whichever thread raised CollectionChanged. Favourites, unavailable and proxy collections
        /// are left out. Example: with four available, non-proxy collections, one of them the
        /// favourites, the list becomes three collection items, a separator and the create item.
        /// With no eligible collection it holds only the create item.
        /// </summary>
        private void RefreshUserCollectionsItemsSource()
        {
            Dispatcher.Invoke(() =>
            {
                UserCollectionsItemsSource.Clear();
                foreach (MenuItem collectionMenuItem in UserCollections
                    .Where(uc => !uc.IsFavourites && uc.IsAvailable && !uc.IsProxy)
                    .Select(uc => new MenuItem
                    {
                        Header = uc.Title,
                        Tag = uc,
                        Command = ToggleCollectionCommand,
                        CommandParameter = new Tuple<string, string>(uc.Id, null)
                    }))
                {
                    UserCollectionsItemsSource.Add(collectionMenuItem);
                }

                // The separator is added only when at least one collection item comes before the
                // create item.
                if (UserCollectionsItemsSource.Count > 0)
                {
                    UserCollectionsItemsSource.Add(new Separator());
                }

                UserCollectionsItemsSource.Add(new MenuItem
                {
                    Header = "Create New Collection",
                    Tag = NEW_COLLECTION_TAG,
                    Command = CreateCollectionCommand
                });
            });
        }

        /// <summary>
        /// Called on each click before the menu opens, because the shared items still carry the
        /// check marks and parameters left by the previous button. Entries that are not a MenuItem,
        /// such as the separator, are skipped. It locks the same UserCollections object that the
        /// one-time setup locks.
        /// </summary>
        private void UpdateCheckedStateOfUserCollections()
        {
            // Returns early when no collections were assigned or add-to-collection is unavailable,
            // leaving the items unchanged.
            if (UserCollections == null) return;
            if (!IsAddToCollectionAvailable) return;

            lock (UserCollections)
            {
                foreach (FrameworkElement menuItem in UserCollectionsItemsSource)
                {
                    if (menuItem is MenuItem menu)
                    {
                        if (menu.Tag is UserCollectionViewModel userCollection)
                        {
                            menu.IsChecked = userCollection.ContainsFontFamily(FontFamilyId);
                            menu.CommandParameter = new Tuple<string, string>(userCollection.Id, FontFamilyId);
                        }
                        else if (menu.Tag is string tag && tag == NEW_COLLECTION_TAG)
                        {
                            // The create command receives the font family id alone rather than a
                            // pair.
                            menu.CommandParameter = FontFamilyId;
                        }
                    }
                }
            }
        }

        #endregion Constructors

        #region Handle Share Command

        /// <summary>
        /// Link (copy) and Twitter send only the URL; Email also sends ShareText. Any other ShareTypes
        /// value throws.
        /// </summary>
        private void ShareCommand_ExecuteAction(ShareTypes shareType)
        {
            switch (shareType)
            {
                case ShareTypes.Link:
                    _sharingService.ShareCommand.Execute(new ShareInfo(ShareTypes.Link, ShareUrl));
                    break;
                case ShareTypes.Email:
                    _sharingService.ShareCommand.Execute(new ShareInfo(ShareTypes.Email, ShareUrl, ShareText));
                    break;
                case ShareTypes.Twitter:
                    _sharingService.ShareCommand.Execute(new ShareInfo(ShareTypes.Twitter, ShareUrl));
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(shareType), shareType, null);
            }
        }

        #endregion Handle Share Command

        #region Handle User Collections

        /// <summary>
        /// Item1 is the collection id and Item2 the font family id. ConfigureAwait(true) resumes on
        /// the captured context.
        /// </summary>
        private async void ToggleCollectionCommand_ExecuteAction(Tuple<string, string > ids)
        {
            await UserCollections.ToggleCollectionAssignmentAsync(ids.Item1, ids.Item2).ConfigureAwait(true);
        }

        #endregion Handle User Collections

        #region Private Event Handlers

        /// <summary>
        /// Opens the shared menu to the right of the clicked button. The items are updated first,
        /// and DataContext is set to this button so menu bindings act on it rather than on the
        /// button that opened the menu before.
        /// </summary>
        private void PART_ContextMenuButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button button)) return;

            var contextMenu = button.ContextMenu;

            if (contextMenu == null) return;

            UpdateCheckedStateOfUserCollections();
            
            contextMenu.DataContext = this;
            contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
            contextMenu.PlacementTarget = button;
            contextMenu.IsOpen = true;
        }

        #endregion Private Event Handlers

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the caller's name, so the IsAddToCollectionAvailable setter
        /// raises a change under that property name.
        /// </summary>
        private void RaiseNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged Implementation
    }
}
