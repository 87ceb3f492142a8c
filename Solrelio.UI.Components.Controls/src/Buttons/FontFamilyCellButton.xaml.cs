/*
 * A button cell for one font family that shows its name, foundry, styles count and favourite
 * state, and toggles the family in the user's favourites collection. Display values come from
 * dependency properties, with two exceptions. StylesCountString is text built by the StylesCount
 * change callback. IsFavourite is read from the session's favourites collection unless a toggle is
 * in progress, during which a local override shows the expected state. The auth session and user
 * collections are resolved once in the constructor from the application container.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belvodex.Gettext.Utilities;
using Belvodex.MVVM.Core;
using Solrelio.Auth;
using Solrelio.Auth.Collections;
using Solrelio.Support;
using Solrelio.UI.Common.ViewModels;
using JetBrains.Annotations;
using SimpleInjector;
using Container = SimpleInjector.Container;

namespace Solrelio.UI.Components.Controls.Buttons
{
    /// <summary>
    /// Interaction logic for FontFamilyCellButton.xaml
    /// </summary>
    public partial class FontFamilyCellButton : Button, INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// Both fields stay null when no application container exists. IsLoggedIn, IsFavourite and
        /// FavouriteCommand_ExecuteAction expect them to be set.
        /// </summary>
        private readonly ApplicationAuthSession _authSession = null;
        private readonly UserCollectionsCollection _userCollections = null;

        private string _stylesCountString = null;
        /// <summary>
        /// Override for IsFavourite. Null means the value is read from the favourites collection; a
        /// value means a toggle is in progress and that value is shown meanwhile.
        /// </summary>
        private bool? _isFavourite = null;

        #endregion Private Fields

        #region Dependency Properties

        public static readonly DependencyProperty FontFamilyIdProperty = DependencyProperty.Register(
            nameof(FontFamilyId), typeof(string), typeof(FontFamilyCellButton), new FrameworkPropertyMetadata(null)
        );

        public static readonly DependencyProperty FontNameProperty = DependencyProperty.Register(
            nameof(FontName), typeof(string), typeof(FontFamilyCellButton), new FrameworkPropertyMetadata("Default Font Name")
        );

        public static readonly DependencyProperty FontShareUrlProperty = DependencyProperty.Register(
            nameof(FontShareUrl), typeof(string), typeof(FontFamilyCellButton), new FrameworkPropertyMetadata(null)
        );

        public static readonly DependencyProperty FoundryNameProperty = DependencyProperty.Register(
            nameof(FoundryName), typeof(string), typeof(FontFamilyCellButton), new FrameworkPropertyMetadata("Default Foundry")
        );

        /// <summary>
        /// Declared as int? with a default of 0. The callback fires only when the value changes, so
        /// StylesCountString stays null until StylesCount is set to something other than 0.
        /// </summary>
        public static readonly DependencyProperty StylesCountProperty = DependencyProperty.Register(
            nameof(StylesCount), typeof(int?), typeof(FontFamilyCellButton), 
            new FrameworkPropertyMetadata(0, StylesCountProperty_PropertyChanged)
        );

        public static readonly DependencyProperty ThumbnailAssetUriProperty = DependencyProperty.Register(
            nameof(ThumbnailAssetUri), typeof(string), typeof(FontFamilyCellButton), new FrameworkPropertyMetadata(null)
        );

        public static readonly DependencyProperty IsCachedProperty = DependencyProperty.Register(
            nameof(IsCached), typeof(bool), typeof(FontFamilyCellButton), new FrameworkPropertyMetadata(true)
        );

        public static readonly DependencyProperty IsWebFontProperty = DependencyProperty.Register(
            nameof(IsWebFont), typeof(bool), typeof(FontFamilyCellButton), new FrameworkPropertyMetadata(false)
        );

        #endregion Dependency Properties

        #region Event Handlers

        /// <summary>
        /// Builds the styles label. Null or 0 gives the translated "No styles"; any other count is
        /// passed with the singular and plural patterns to TranslateNum, which produces a
        /// count-dependent form.
        /// </summary>
        private static void StylesCountProperty_PropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            if (dependencyObject is FontFamilyCellButton cellButton)
            {
                if (args.NewValue == null || ((int)args.NewValue) == 0)
                {
                    cellButton.StylesCountString = Translator.Translate("No styles");
                    return;
                }

                cellButton.StylesCountString = Translator.TranslateNum(
                    "{0} Style", "{0} Styles", (int)args.NewValue);

            }
        }

        #endregion Event Handlers

        #region Public Properties

        #region Explicit Properties

        public string FontFamilyId
        {
            get => (string)GetValue(FontFamilyIdProperty);
            set => SetValue(FontFamilyIdProperty, value);
        }

        public string FontName
        {
            get => (string)GetValue(FontNameProperty);
            set => SetValue(FontNameProperty, value);
        }

        public string FontShareUrl
        {
            get => (string)GetValue(FontShareUrlProperty);
            set => SetValue(FontShareUrlProperty, value);
        }

        public string FoundryName
        {
            get => (string)GetValue(FoundryNameProperty);
            set => SetValue(FoundryNameProperty, value);
        }

        public int? StylesCount
        {
            get => (int?)GetValue(StylesCountProperty);
            set => SetValue(StylesCountProperty, value);
        }

        [UsedImplicitly]
        public string ThumbnailAssetUri
        {
            get => (string)GetValue(ThumbnailAssetUriProperty);
            set => SetValue(ThumbnailAssetUriProperty, value);
        }

        /// <summary>
        /// Set only by the StylesCount callback. It raises PropertyChanged itself because it is not
        /// a dependency property.
        /// </summary>
        public string StylesCountString
        {
            get => _stylesCountString;
            private set
            {
                _stylesCountString = value;
                RaisePropertyChanged(nameof(StylesCountString));
            }
        }

        [UsedImplicitly]
        public bool IsWebFont
        {
            // The null fallback matches the registered default of false.
            get => (bool?)GetValue(IsWebFontProperty)??false;
            set => SetValue(IsWebFontProperty, value);
        }

        public bool IsCached
        {
            // The null fallback matches the registered default of true.
            get => (bool?)GetValue(IsCachedProperty)??true;
            set => SetValue(IsCachedProperty, value);
        }
        #endregion Explicit Properties

        #region Derived Properties

        /// <summary>
        /// Read straight from the session; no PropertyChanged is raised for it in this class.
        /// </summary>
        public bool IsLoggedIn => _authSession.IsLoggedIn;

        /// <summary>
        /// Returns the override while one is set. Otherwise it returns whether the favourites
        /// collection contains FontFamilyId, or false when there is no favourites collection.
        /// Example: with the override null and the family in favourites, the getter returns true.
        /// </summary>
        public bool? IsFavourite
        {
            get => _isFavourite ?? (_userCollections.FavouritesCollection?.ContainsFontFamily(FontFamilyId) ?? false);
            set
            {
                _isFavourite = value;
                RaisePropertyChanged(nameof(IsFavourite));
            }

        }

        #endregion Derived Properties

        #endregion Public Properties

        #region Commands

        /// <summary>
        /// Each read creates a new command. Its parameter is the font family id passed to the
        /// toggle, not the FontFamilyId property.
        /// </summary>
        public ICommand FavouriteCommand =>
            new DelegatingCommand<string>(FavouriteCommand_ExecuteAction);

        #endregion Commands

        #region Constructors
        /// <summary>
        /// Services are resolved once here, so a cell keeps the session and collections that
        /// existed when it was built.
        /// </summary>
        public FontFamilyCellButton()
        {
            InitializeComponent();
            Container container = ApplicationContext.SharedContext?.Container;

            if (container != null)
            {
                _authSession = container.GetInstance<IAuthSession>() as ApplicationAuthSession;
                _userCollections = _authSession.UserCollections;
            }
        }

        #endregion Constructors

        #region Event Handlers

        public void UpdateFavouritesAssignment()
        {
            // Now, we need to trigger the Property Changed event, so that the Data Binding
            // can be Notified for change and refreshed
            RaisePropertyChanged(nameof(IsFavourite));
        }

        /// <summary>
        /// Does nothing when there is no favourites collection or a toggle is already pending, so
        /// repeated clicks are ignored. Otherwise it shows the flipped state at once, awaits the
        /// toggle, then clears the override so the getter reads the collection again. Example: a
        /// family in favourites reads true, the override shows false while the request runs, and
        /// afterwards the getter reports what the collection now holds.
        /// </summary>
        private async void FavouriteCommand_ExecuteAction(string fontFamilyId)
        {
            if (_userCollections.FavouritesCollection != null && !_isFavourite.HasValue)
            {
                IsFavourite = IsFavourite == null ? null : !IsFavourite;
                await _userCollections.ToggleCollectionAssignmentAsync(_userCollections.FavouritesCollection.Id, fontFamilyId).ConfigureAwait(true);
                IsFavourite = null;
            }
        }

        #endregion Event Handlers

        #region INotifyPropertyChanged Entourage

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged Entourage
    }
}
