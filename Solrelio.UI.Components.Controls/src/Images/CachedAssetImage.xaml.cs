/*
 * Shows an image named by AssetUri, loading it asynchronously through a download service and an
 * optional "images" cache that are resolved from the shared application container. Each change of
 * AssetUri starts RefreshAssetImage, which sets IsLoading, fetches the image by URI scheme,
 * publishes it through the ImageSource property and PropertyChanged, and then resizes the control
 * if a width or height constraint is set. IsReady follows the inverse of IsLoading. A version
 * counter lets only the newest of overlapping loads publish its result, and load failures are
 * logged as warnings instead of being thrown to the caller.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Belvodex.Caching;
using log4net;
using SimpleInjector;
using Container = SimpleInjector.Container;
using Solrelio.Data;
using Solrelio.Data.Services;
using Solrelio.Support;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Stretch = System.Windows.Media.Stretch;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace Solrelio.UI.Components.Controls.Images
{
    public partial class CachedAssetImage : UserControl, INotifyPropertyChanged
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(CachedAssetImage));

        /// <summary>
        /// WPF calls the callback only when the value actually changes; a change to null also
        /// triggers a load, which clears the image.
        /// </summary>
        public static readonly DependencyProperty AssetUriProperty = DependencyProperty.Register("AssetUri", typeof(string), typeof(CachedAssetImage), new PropertyMetadata(null, AssetUriProperty_PropertyChanged));

        /// <summary>
        /// The change callback keeps IsReady equal to the inverse of the new IsLoading value.
        /// </summary>
        public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.Register(nameof(IsLoading), typeof(bool), typeof(CachedAssetImage), new PropertyMetadata(false, IsLoading_PropertyChanged));

        /// <summary>
        /// When false, loads pass no cache to the download service.
        /// </summary>
        public static readonly DependencyProperty IsCachedProperty = DependencyProperty.Register(nameof(IsCached), typeof(bool), typeof(CachedAssetImage), new PropertyMetadata(true));

        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.Register(nameof(Stretch), typeof(Stretch), typeof(CachedAssetImage), new PropertyMetadata(Stretch.Uniform));

        /// <summary>
        /// PositiveInfinity means no constraint. Setting only ImageWidth or only ImageHeight makes
        /// AdjustImageSizeIfNecessary size the control to the image's aspect ratio, and setting
        /// both makes it throw.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register(nameof(ImageWidth), typeof(float), typeof(CachedAssetImage), new PropertyMetadata(float.PositiveInfinity));

        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register(nameof(ImageHeight), typeof(float), typeof(CachedAssetImage), new PropertyMetadata(float.PositiveInfinity));

        public static readonly DependencyProperty HorizontalImageAlignmentProperty = DependencyProperty.Register(nameof(HorizontalImageAlignment), typeof(HorizontalAlignment), typeof(CachedAssetImage), new PropertyMetadata(HorizontalAlignment.Stretch));

        public static readonly DependencyProperty VerticalImageAlignmentProperty = DependencyProperty.Register(nameof(VerticalImageAlignment), typeof(VerticalAlignment), typeof(CachedAssetImage), new PropertyMetadata(VerticalAlignment.Stretch));

        public string AssetUri
        {
            get => (string)GetValue(AssetUriProperty);
            set => SetValue(AssetUriProperty, value);
        }

        public bool IsLoading
        {
            get => (bool?)GetValue(IsLoadingProperty) ?? false;
            set => SetValue(IsLoadingProperty, value);
        }

        public bool IsCached
        {
            get => (bool?)GetValue(IsCachedProperty) ?? true;
            set => SetValue(IsCachedProperty, value);
        }

        public Stretch Stretch
        {
            get => (Stretch?)GetValue(StretchProperty) ?? Stretch.Uniform;
            set => SetValue(StretchProperty, value);
        }

        public float ImageWidth
        {
            get => (float?)GetValue(ImageWidthProperty) ?? float.PositiveInfinity;
            set => SetValue(ImageWidthProperty, value);
        }

        public float ImageHeight
        {
            get => (float?)GetValue(ImageHeightProperty) ?? float.PositiveInfinity;
            set => SetValue(ImageHeightProperty, value);
        }

        public HorizontalAlignment HorizontalImageAlignment
        {
            get => (HorizontalAlignment?)GetValue(HorizontalImageAlignmentProperty) ?? HorizontalAlignment.Stretch;
            set => SetValue(HorizontalImageAlignmentProperty, value);
        }

        public VerticalAlignment VerticalImageAlignment
        {
            get => (VerticalAlignment?)GetValue(VerticalImageAlignmentProperty) ?? VerticalAlignment.Stretch;
            set => SetValue(VerticalImageAlignmentProperty, value);
        }

        private bool _isReady = true;
        
        /// <summary>
        /// Plain CLR property with change notification. It starts true to match IsLoading's default
        /// of false and is set only from IsLoading_PropertyChanged.
        /// </summary>
        public bool IsReady
        {
            get => _isReady;
            private set
            {
                _isReady = value;

                RaiseNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Counts the loads started, so only the latest one sets the image and clears IsLoading.
        /// </summary>
        private int _loadVersion;

        private ImageSource _imageSource;

        /// <summary>
        /// PropertyChanged is raised on every set, even when the new source equals the old one.
        /// </summary>
        public ImageSource ImageSource
        {
            get => _imageSource;

            set
            {
                _imageSource = value;

                RaiseNotifyPropertyChanged();
            }
        }

        public CachedAssetImage()
        {
            InitializeComponent();
        }

        protected void RaiseNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The callback has to be async void, so it catches exceptions from RefreshAssetImage and
        /// logs the URI and message. The URI is read when the failure is logged, so it may already
        /// be a newer value.
        /// </summary>
        private static async void AssetUriProperty_PropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (dependencyObject is CachedAssetImage cachedAssetImage)
            {
                try
                {
                    await cachedAssetImage.RefreshAssetImage().ConfigureAwait(true);
                }
                catch (Exception exception)
                {
                    Logger.WarnFormat("Exception while loading asset {0}: {1}", dependencyObject.GetValue(AssetUriProperty), exception.Message);
                }
            }
        }
        
        private static void IsLoading_PropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (dependencyObject is CachedAssetImage cachedAssetImage)
            {
                // Example: IsLoading going to true sets IsReady to false and raises
                // PropertyChanged for IsReady.
                cachedAssetImage.IsReady = !(bool) eventArgs.NewValue;
            }
        }


        private async Task RefreshAssetImage()
        {
            // Set for the whole load. The finally clears it even when loading or sizing throws,
            // unless a later AssetUri change has started a newer load, which then owns it.
            var loadVersion = ++_loadVersion;
            IsLoading = true;

            try
            {
                // A null AssetUri clears the image. Resuming on the captured context keeps these
                // property writes on the UI thread. A load overtaken by a newer one is dropped.
                var imageSource = AssetUri != null ? await GetBitmapImageForAssetUri(AssetUri).ConfigureAwait(true) : null;

                if (loadVersion != _loadVersion)
                {
                    return;
                }

                ImageSource = imageSource;
                // When this throws, ImageSource is already set and the exception reaches
                // AssetUriProperty_PropertyChanged, which logs it.
                AdjustImageSizeIfNecessary();
            }
            finally
            {
                if (loadVersion == _loadVersion)
                {
                    IsLoading = false;
                }
            }
        }
        
        /// <summary>
        /// Example: ImageHeight 100 on a 400x200 image gives Height 100 and Width 400 * (100 / 200)
        /// = 200. In either branch, Stretch is overwritten with UniformToFill, replacing any value
        /// set by the user.
        /// </summary>
        private void AdjustImageSizeIfNecessary()
        {
            if (ImageSource == null)
            {
                return;
            }

            // With no constraint, the control's size and Stretch are left as they are.
            if (float.IsPositiveInfinity(ImageHeight) && float.IsPositiveInfinity(ImageWidth))
            {
                return;
            }

            // After this check, at most one of the two branches below can run.
            if (!float.IsPositiveInfinity(ImageWidth) && !float.IsPositiveInfinity(ImageHeight))
            {
                throw new InvalidOperationException("ImageWidth and ImageHeight constraints can not be set both.");
            }

            if (!float.IsPositiveInfinity(ImageHeight))
            {
                Height = ImageHeight;
                Width = ImageSource.Width * (ImageHeight/ImageSource.Height);
                Stretch = Stretch.UniformToFill;
            }

            if (!float.IsPositiveInfinity(ImageWidth))
            {
                Width = ImageWidth;
                Height =  ImageSource.Height * (ImageWidth/ImageSource.Width);
                Stretch = Stretch.UniformToFill;
            }
        }

        private async Task<BitmapImage> GetBitmapImageForAssetUri(string assetUri)
        {
            // Returning null leaves the control with no image in the designer, or when the service
            // property yields null.
            if (DesignerProperties.GetIsInDesignMode(this) || DownloadService == null)
            {
                return null;
            }

            // The cache is resolved on each load, so a change of IsCached affects only later
            // loads.
            var cache = IsCached ? ImagesCache : null;

            if (assetUri.StartsWith("https://") || assetUri.StartsWith("http://"))
            {
                // Not resuming on the UI context is harmless here: the method only returns the
                // result, and RefreshAssetImage's own await resumes on the captured context.
                return await DownloadService.DownloadImageFromUrlAsync(assetUri, cache).ConfigureAwait(false);
            }

            if (assetUri.StartsWith("pack://"))
            {
                // Pack URIs are built synchronously on the calling thread; a malformed URI throws
                // UriFormatException, which AssetUriProperty_PropertyChanged logs.
                return new BitmapImage(new Uri(assetUri));
            }

            return await DownloadService.DownloadImageAssetAsync(assetUri, cache).ConfigureAwait(false);

        }
        
        /// <summary>
        /// Resolved from the container on each access rather than stored, as are ImagesCache and
        /// Container.
        /// </summary>
        private static IDownloadService DownloadService => Container.GetInstance<IDownloadService>();

        private static ICacheFacade ImagesCache => Container.GetInstance<ICacheRegistry>()["images"];

        private static Container Container => ApplicationContext.SharedContext.Container;

    }
}
