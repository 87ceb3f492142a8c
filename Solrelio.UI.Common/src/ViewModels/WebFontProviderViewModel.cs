/*
 * Wraps a web-font provider's link, name and icon URL for display. These are plain auto-properties
 * without change notification, so later assignments are not announced to bindings.
 * CreateFromDataObject returns null for null input.
 */
using Belvodex.MVVM.Core;
using Solrelio.API.Common.DataObjects.Fonts;
using Solrelio.Support.UserInterface;

namespace Solrelio.UI.Common.ViewModels
{
    public sealed class WebFontProviderViewModel : AbstractViewModel
    {
        public string Link { get; set; }
        public string Name { get; set; }
        public string IconUrl { get; set; }


        public static WebFontProviderViewModel CreateFromDataObject(WebFontProviderDataObject dataObject)
        {
            if(dataObject == null)
                return null;

            return new WebFontProviderViewModel()
            {
                Link = dataObject.Link,
                Name = dataObject.Name,
                IconUrl = DpiUtilities.GetOptimalImageUri(dataObject.Icon, dataObject.IconRetina)
            };
        }
    }
}
