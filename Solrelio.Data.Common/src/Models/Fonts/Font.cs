/*
 * Holds a font model and copies a font data object into it field by field, returning null for a
 * null input.
 */
using Solrelio.API.Common.DataObjects.Fonts;

namespace Solrelio.Data.Common.Models.Fonts
{ 
    //-------------------------------------------------------------------------

    public class Font : ModelBase
    {
        //---------------------------------------------------------------------

        public string Name { get; set; }

        public string Extension { get; set; }

        public int FontFamiliesCount { get; set; }

        public bool IsCustomizedPreview { get; set; }

        public string FontInstallName { get; set; }

        public string SubscriptionImage { get; set; }

        public string SubscriptionImageRetina { get; set; }

        /// <summary>
        /// Filled from the data object's UserWebfontImage, whose name differs from this property;
        /// the retina image follows the same pattern.
        /// </summary>
        public string WebFontImage { get; set; }

        public string WebFontImageRetina { get; set; }

        //---------------------------------------------------------------------

        public static Font CreateFromDataObject(FontDataObject dataObject)
        {
            if (dataObject == null)
                return null;

            // RecordState is copied, so ModelBase's IsAvailable, IsDeleted and IsHidden reflect
            // the data object's state.
            return new Font
            {
                Id = dataObject.Id,
                RecordState = dataObject.RecordState,

                Name = dataObject.Name,
                Extension = dataObject.Extension,
                FontFamiliesCount = dataObject.FontFamiliesCount,
                IsCustomizedPreview = dataObject.IsCustomizedPreview,
                FontInstallName = dataObject.FontInstallName,

                SubscriptionImage = dataObject.SubscriptionImage,
                SubscriptionImageRetina = dataObject.SubscriptionImageRetina,

                WebFontImage = dataObject.UserWebfontImage,
                WebFontImageRetina = dataObject.UserWebfontImageRetina
            };
        }

        public override string ToString()
        {
            // ToString lists only Name and FontInstallName after the base id and state flags.
            return base.ToString() + ", " +
                   $"{nameof(Name)}: {Name}, {nameof(FontInstallName)}: {FontInstallName}";
        }
    }
}
