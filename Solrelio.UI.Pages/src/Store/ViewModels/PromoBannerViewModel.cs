/*
 * Turns a promo banner data object into bindable values. The image URI is chosen by DpiUtilities
 * from the normal and retina images. The link target is picked in a fixed order: a font family
 * wins over a foundry, and a foundry wins over the plain link. LinkRef then holds the chosen
 * item's Id, or the link text itself.
 */
using System;
using Belvodex.MVVM.Core;
using Solrelio.API.Common.DataObjects.Common;
using Solrelio.Support.UserInterface;

namespace Solrelio.UI.Pages.Store.ViewModels
{
    public class PromoBannerViewModel : AbstractViewModel
    {
        public enum LinkTypes
        {
            FontFamily,
            Foundry,
            Link
        }

        private string _imageUri;
        private string _linkRef;
        private LinkTypes _linkType;

        public string ImageUri
        {
            get { return _imageUri; }
            set
            {
                _imageUri = value;
                RaiseNotifyPropertyChanged("ImageUri");
            }
        }
        public string LinkRef
        {
            get { return _linkRef; }
            set
            {
                _linkRef = value;
                RaiseNotifyPropertyChanged("LinkRef");
            }
        }
        public LinkTypes LinkType
        {
            get { return _linkType; }
            set
            {
                _linkType = value;
                RaiseNotifyPropertyChanged("LinkType");
            }
        }

        /// <summary>
        /// Create a <see cref="PromoBannerViewModel"/> from a <see cref="PromoBannerDataObject"/>.
        /// </summary>
        public static PromoBannerViewModel CreateFromDataObject(PromoBannerDataObject dataObject)
        {
            var link = CreateLinkFromDataObject(dataObject);

            // A null data object is accepted: the null-conditional reads pass null images to
            // DpiUtilities and yield a Link type with a null LinkRef.
            return new PromoBannerViewModel
            {
                ImageUri = DpiUtilities.GetOptimalImageUri(dataObject?.Image, dataObject?.ImageRetina),
                LinkType = link.Item1,
                LinkRef = link.Item2,
            };
        }

        private static Tuple<LinkTypes, string> CreateLinkFromDataObject(PromoBannerDataObject dataObject)
        {
            // The order of these checks matters: when both FontFamily and Foundry are set, only
            // the font family is used.
            if (dataObject?.FontFamily != null)
            {
                return new Tuple<LinkTypes, string>(LinkTypes.FontFamily, dataObject.FontFamily.Id);
            }

            if (dataObject?.Foundry != null)
            {
                return new Tuple<LinkTypes, string>(LinkTypes.Foundry, dataObject.Foundry.Id);
            }

            // Fallback when neither reference is present. LinkRef is null if Link is null too.
            return new Tuple<LinkTypes, string>(LinkTypes.Link, dataObject?.Link);
        }
    }
}
