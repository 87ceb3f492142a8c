/*
 * Presents a font family's catalogue data as a bindable view model, where each property setter
 * stores its value and raises a change notification. CreateFromDataObject is the entry point: it
 * maps a FontFamilyDataObject field by field, picks one thumbnail from the standard and retina
 * images, and converts each web font provider into its own view model.
 */
using Belvodex.MVVM.Core;
using Solrelio.API.Common.Collections;
using Solrelio.API.Common.DataObjects.Fonts;
using System;
using System.Collections.Generic;
using Solrelio.Support.UserInterface;

namespace Solrelio.UI.Common.ViewModels
{

    /// <summary>
    /// The font family view model.
    /// </summary>
    public sealed class FontFamilyViewModel : AbstractViewModel, IIdentifiedCollectionItem
    {

        private string _id;

        private bool _isAvailable;

        private string _name;

        private DateTime? _publishDate;

        private string _foundryName;

        private string _link;

        private int? _stylesCount;

        private string _thumbnailAssetUri;

        private bool _isWebFontAvailable = false;

        private List<WebFontProviderViewModel> _webFontProviders;

        public string Id { get { return _id; } set { _id = value; RaiseNotifyPropertyChanged(() => Id); } }

        public bool IsAvailable { get { return _isAvailable; } set { _isAvailable = value; RaiseNotifyPropertyChanged(() => IsAvailable); } }

        public string Name { get { return _name; } set { _name = value; RaiseNotifyPropertyChanged(() => Name); } }

        public DateTime? PublishDate { get { return _publishDate; } set { _publishDate = value; RaiseNotifyPropertyChanged(() => PublishDate); } }

        public string FoundryName { get { return _foundryName; } set { _foundryName = value; RaiseNotifyPropertyChanged(() => FoundryName); } }

        public string Link { get { return _link; } set { _link = value; RaiseNotifyPropertyChanged(() => Link); } }

        public int? StylesCount { get { return _stylesCount; } set { _stylesCount = value; RaiseNotifyPropertyChanged(() => StylesCount); } }

        public string ThumbnailAssetUri { get { return _thumbnailAssetUri; } set { _thumbnailAssetUri = value; RaiseNotifyPropertyChanged(() => ThumbnailAssetUri); } }

        public bool IsWebFontAvailable { get { return _isWebFontAvailable; } set { _isWebFontAvailable = value; RaiseNotifyPropertyChanged(() => IsWebFontAvailable); } }

        /// <summary>
        /// Stays null when the source has no provider list; an empty source list yields an empty
        /// list.
        /// </summary>
        public List<WebFontProviderViewModel> WebFontProviders { get { return _webFontProviders; } set { _webFontProviders = value; RaiseNotifyPropertyChanged(() => WebFontProviders); } }

        /// <summary>
        /// Creates from data object.
        /// </summary>
        /// <param name="dataObject">The data object.</param>
        /// <returns>The created viewmodel.</returns>
        public static FontFamilyViewModel CreateFromDataObject(FontFamilyDataObject dataObject)
        {
            // A null data object gives null rather than an empty view model, so callers must check
            // the result.
            if (dataObject == null)
            {
                return null;
            }

            // The object initializer runs through the setters, so every property raises its
            // notification on the fresh instance before it is returned. A null Foundry leaves
            // FoundryName null, and the thumbnail is one URI chosen by DpiUtilities from the
            // standard and retina images.
            var viewModel = new FontFamilyViewModel
            {
                Id                    = dataObject.Id,
                IsAvailable           = dataObject.IsAvailable,
                Name                  = dataObject.Name,
                PublishDate           = dataObject.PublishDate,
                FoundryName           = dataObject.Foundry?.Name,
                Link                  = dataObject.Link,
                StylesCount           = dataObject.StyleCount,
                ThumbnailAssetUri     = DpiUtilities.GetOptimalImageUri(dataObject.Image, dataObject.ImageRetina),
                IsWebFontAvailable    = dataObject.IsUserWebfontsAvailable
            };

            // A missing provider list is kept as null instead of being replaced by an empty list.
            if (dataObject.WebfontProviders != null)
            {
                // The change notification fires here for the new, still empty list; the Add calls
                // below do not raise it again, since List<T> reports no changes.
                viewModel.WebFontProviders = new List<WebFontProviderViewModel>();
                foreach (var webFontProvider in dataObject.WebfontProviders)
                {
                    viewModel.WebFontProviders.Add(WebFontProviderViewModel.CreateFromDataObject(webFontProvider));
                }
            }

            return viewModel;
        }
    }

}
