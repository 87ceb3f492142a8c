/*
 * A button that displays one curated collection view model through read-only properties derived
 * from CuratedCollection. These are not dependency properties, so the CuratedCollection change
 * callback raises PropertyChanged for each of them to refresh their bindings. InnerMargin is a
 * separate dependency property that defaults to 5 on every side.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Solrelio.UI.Common.ViewModels;

namespace Solrelio.UI.Components.Controls.Buttons
{
    /// <summary>
    /// Interaction logic for CuratedCollectionButton.xaml
    /// </summary>
    public partial class CuratedCollectionButton : Button, INotifyPropertyChanged
    {
        /// <summary>
        /// Pack URI that LogoAssetImageUrl returns when there is no collection or the collection
        /// has no logo URI.
        /// </summary>
        private const string DEFAULT_LOGO_IMAGE_URI = "pack://application:,,,/Solrelio.SharedResources;component/Resources/Images/CuratedCollectionDefault.png"; 

        public static readonly DependencyProperty InnerMarginProperty = DependencyProperty.Register(
            "InnerMargin", typeof(Thickness), typeof(CuratedCollectionButton),
            new FrameworkPropertyMetadata(new Thickness(5d))
        );

        public static readonly DependencyProperty CuratedCollectionProperty = DependencyProperty.Register(
            nameof(CuratedCollection), typeof(UserCollectionViewModel), typeof(CuratedCollectionButton),
            new FrameworkPropertyMetadata(CuratedCollectionProperty_Changed)
        );

        #region Event Handlers

        /// <summary>
        /// Runs only when the CuratedCollection value is replaced. Changes made inside the same
        /// view model object do not pass through here and do not refresh the derived properties.
        /// </summary>
        private static void CuratedCollectionProperty_Changed
            (DependencyObject depObj, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (!(depObj is CuratedCollectionButton collectionButton)) return;

            collectionButton.RaisePropertyChanged(nameof(CollectionTitle));
            collectionButton.RaisePropertyChanged(nameof(AuthorName));
            collectionButton.RaisePropertyChanged(nameof(LogoAssetImageUrl));
            collectionButton.RaisePropertyChanged(nameof(FamilyAssetImageUrls));
            collectionButton.RaisePropertyChanged(nameof(FamiliesCountString));
        }

        #endregion Event Handlers

        #region CLR PROPERTIES

        #region Explicit CLR Properties

        public UserCollectionViewModel CuratedCollection
        {
            get => GetValue(CuratedCollectionProperty) as UserCollectionViewModel;
            set => SetValue(CuratedCollectionProperty, value);
        }

        public Thickness InnerMargin
        {
            get => (Thickness)GetValue(InnerMarginProperty);
            set => SetValue(InnerMarginProperty, value);
        }

        #endregion Explicit CLR Properties

        #region Derived CLR Properties

        /// <summary>
        /// Each derived property returns null when CuratedCollection is null, except
        /// LogoAssetImageUrl, which falls back to the default logo.
        /// </summary>
        public string CollectionTitle => CuratedCollection?.Title;

        public string AuthorName => CuratedCollection?.CurratorName;

        public string LogoAssetImageUrl => CuratedCollection?.LogoAssetUri ?? DEFAULT_LOGO_IMAGE_URI;

        public string[] FamilyAssetImageUrls => CuratedCollection?.FamilyImageUrls;
        
        public string FamiliesCountString => CuratedCollection?.FamiliesCountString;

        #endregion Derived CLR Properties

        #endregion CLR PROPERTIES

        #region Constructors

        public CuratedCollectionButton()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region INotifyPropertyChanged Entourage

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName applies only when no name is passed, and every call in this class
        /// passes one explicitly.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged Entourage
    }
}
