/*
 * Backs the display of a single font style, combining catalogue fields with preview state. Several
 * read-only properties are derived from stored fields, so each setter also raises notifications
 * for the derived properties that read it: FontInternalId from both ids, DisplayedFontName and
 * DisplayedImageUrl from the custom image state, and IsFontNameVisible from IsCustomizedPreview.
 * Two factories build instances, one from family and font data objects and one from a Font model,
 * and they fill different subsets of the properties.
 */
using Belvodex.Gettext.Utilities;
using Belvodex.MVVM.Core;
using Solrelio.API.Common.DataObjects.Fonts;
using Solrelio.Data.Common.Models.Fonts;
using Solrelio.UI.Common.Components;
using Solrelio.Support.UserInterface;

namespace Solrelio.UI.Common.ViewModels
{

    /// <summary>
    /// The font view model.
    /// </summary>
    public class FontViewModel : AbstractViewModel
    {

        private string _id;

        private string _fontFamilyId;

        private string _name;

        private string _imageUri;

        private string _customImageUrl;

        private string _styleImageUri;

        private SubscriptionViewModel _subscription;

        private string _fileExtension;

        private bool _isCustomizedPreview;

        private bool _isCustomImage;

        /// <summary>
        /// Null means no explicit choice, so IsFontNameVisible falls back to IsCustomizedPreview.
        /// </summary>
        private bool? _isFontNameVisible;

        /// <summary>
        /// Starts true, so a new instance counts as incomplete until something sets it to false.
        /// </summary>
        private bool _isMetaInfoIncomplete = true;

        private AccessoryViewButtonStyle _accessoryViewStyle = AccessoryViewButtonStyle.HiddenAccessoryView;

        public string Id { get { return _id; } set { _id = value; RaiseNotifyPropertyChanged(() => Id); RaiseNotifyPropertyChanged(() => FontInternalId); } }

        public string FontFamilyId { get { return _fontFamilyId; } set { _fontFamilyId = value; RaiseNotifyPropertyChanged(() => FontFamilyId); RaiseNotifyPropertyChanged(() => FontInternalId); } }

        /// <summary>
        /// Joins the two ids with a slash, e.g. family "abc" and font "12" give "abc/12"; a null
        /// part concatenates as empty, so a missing family id gives "/12".
        /// </summary>
        public string FontInternalId => FontFamilyId + "/" + Id;

        public string Name { get { return _name; } set { _name = value; RaiseNotifyPropertyChanged(() => Name); RaiseNotifyPropertyChanged(() => DisplayedFontName); } }

        /// <summary>
        /// While a custom image is wanted but its URL has not arrived, the translated placeholder
        /// is shown instead of the name; setting CustomImageUrl or clearing IsCustomImage brings
        /// the name back.
        /// </summary>
        public string DisplayedFontName => _isCustomImage && _customImageUrl == null ? Translator.Translate("Rendering preview, please wait...") : Name;

        public string ImageUri { get { return _imageUri; } set { _imageUri = value; RaiseNotifyPropertyChanged(() => ImageUri); RaiseNotifyPropertyChanged(() => IsImageCached); RaiseNotifyPropertyChanged(() => DisplayedImageUrl); } }

        public string CustomImageUrl { get { return _customImageUrl; } set { _customImageUrl = value; RaiseNotifyPropertyChanged(() => CustomImageUrl); RaiseNotifyPropertyChanged(() => DisplayedFontName); RaiseNotifyPropertyChanged(() => IsImageCached); RaiseNotifyPropertyChanged(() => DisplayedImageUrl); } }

        /// <summary>
        /// With IsCustomImage true and no custom URL yet, this is null even if ImageUri is set.
        /// </summary>
        public string DisplayedImageUrl => IsCustomImage ? CustomImageUrl : ImageUri;

        public bool IsCustomImage { get { return _isCustomImage; } set { _isCustomImage = value; RaiseNotifyPropertyChanged(() => IsCustomImage); RaiseNotifyPropertyChanged(() => DisplayedFontName); RaiseNotifyPropertyChanged(() => IsImageCached); RaiseNotifyPropertyChanged(() => DisplayedImageUrl); } }

        /// <summary>
        /// The exact inverse of IsCustomImage, regardless of which URLs are set.
        /// </summary>
        public bool IsImageCached => !IsCustomImage;

        public string StyleImageUri { get { return _styleImageUri; } set { _styleImageUri = value; RaiseNotifyPropertyChanged(() => StyleImageUri); } }

        /// <summary>
        /// Gets or sets the accessory view mode.
        /// </summary>
        /// <value>
        /// The accessory view mode.
        /// </value>
        public AccessoryViewButtonStyle AccessoryViewStyle { get { return _accessoryViewStyle; } set { _accessoryViewStyle = value; RaiseNotifyPropertyChanged(() => AccessoryViewStyle); } }

        public SubscriptionViewModel Subscription { get { return _subscription; } set { _subscription = value; RaiseNotifyPropertyChanged(() => Subscription); } }

        /// <summary>
        /// Is incomplete or updating
        /// </summary>
        public bool IsMetaInfoIncomplete { get { return _isMetaInfoIncomplete; } set { _isMetaInfoIncomplete = value; RaiseNotifyPropertyChanged(() => IsMetaInfoIncomplete); } }

        public string FileExtension { get { return _fileExtension; } set { _fileExtension = value; RaiseNotifyPropertyChanged(() => FileExtension); } }

        public bool IsCustomizedPreview { get { return _isCustomizedPreview; } set { _isCustomizedPreview = value; RaiseNotifyPropertyChanged(() => IsCustomizedPreview); RaiseNotifyPropertyChanged(() => IsFontNameVisible); } }

        /// <summary>
        /// The getter never yields null: an explicit value wins, otherwise IsCustomizedPreview is
        /// used, e.g. unset with a customized preview gives true, and setting null restores that
        /// fallback.
        /// </summary>
        public bool? IsFontNameVisible { get { return _isFontNameVisible ?? IsCustomizedPreview; } set { _isFontNameVisible = value; RaiseNotifyPropertyChanged(() => IsFontNameVisible); } }

        /// <summary>
        /// Creates from data object.
        /// </summary>
        /// <param name="fontFamilyDataObject">The fontFamily data object.</param>
        /// <param name="fontDataObject">The font data object.</param>
        /// <returns>The created viewmodel.</returns>
        public static FontViewModel CreateFromDataObject(FontFamilyDataObject fontFamilyDataObject, FontDataObject fontDataObject)
        {
            // Both inputs are needed, since the family supplies FontFamilyId and the font
            // everything else; either one null gives null.
            if (fontFamilyDataObject == null || fontDataObject == null)
            {
                return null;
            }

            // Subscription, the custom image state, AccessoryViewStyle and IsMetaInfoIncomplete
            // keep their field defaults.
            return new FontViewModel {
                Id = fontDataObject.Id,
                FontFamilyId = fontFamilyDataObject.Id,
                Name = fontDataObject.Name,
                ImageUri = DpiUtilities.GetOptimalImageUri(fontDataObject.Image, fontDataObject.ImageRetina),
                StyleImageUri = DpiUtilities.GetOptimalImageUri(fontDataObject.StyleImage, fontDataObject.StyleImageRetina),
                FileExtension = fontDataObject.Extension,
                IsCustomizedPreview = fontDataObject.IsCustomizedPreview
            };
        }

        /// <summary>
        /// Creates from font.
        /// </summary>
        /// <param name="font">The model.</param>
        /// <returns>The created view.</returns>
        public static FontViewModel CreateFromFont(Font font)
        {
            // A null font throws on the first member access. FontFamilyId is left unset, making
            // FontInternalId "/" followed by the font id, and the image comes from the
            // subscription images rather than the catalogue ones.
            return new FontViewModel {
                Id = font.Id,
                Name = font.Name,
                ImageUri = DpiUtilities.GetOptimalImageUri(font.SubscriptionImage, font.SubscriptionImageRetina),
                FileExtension = font.Extension
            };
        }

    }

}
