/*
 * Holds a font family model and builds it from a data object, also building its nested foundry
 * through TypeFoundry's factory. A null input gives null.
 */
using Solrelio.API.Common.DataObjects.Fonts;

namespace Solrelio.Data.Common.Models.Fonts
{
    //-------------------------------------------------------------------------

    public class FontFamily : ModelBase
    {
        //---------------------------------------------------------------------

        public string Name { get; set; }

        public TypeFoundry Foundry { get; set; }

        public int StylesCount { get; set; }

        public string Image { get; set; }

        public string ImageRetina { get; set; }

        public string SubscriptionImage { get; set; }

        public string SubscriptionImageRetina { get; set; }

        /// <summary>
        /// The factory does not set this, so it stays false until other code assigns it.
        /// </summary>
        public bool IsFavourite { get; set; }

        /// <summary>
        /// Filled from the data object's IsUserWebfontsAvailable.
        /// </summary>
        public bool IsWebfont { get; set; }

        //---------------------------------------------------------------------

        public static FontFamily CreateFromDataObject(FontFamilyDataObject dataObject)
        {
            if (dataObject == null)
                return null;

            // A null Foundry on the data object yields a null Foundry here, because TypeFoundry's
            // factory returns null for null.
            return new FontFamily
            {
                Id = dataObject.Id,
                RecordState = dataObject.RecordState,

                Name = dataObject.Name,
                Foundry = TypeFoundry.CreateFromDataObject(dataObject.Foundry),
                StylesCount = dataObject.StyleCount,

                Image = dataObject.Image,
                ImageRetina = dataObject.ImageRetina,
                SubscriptionImage = dataObject.SubscriptionImage,
                SubscriptionImageRetina = dataObject.SubscriptionImageRetina,

                IsWebfont = dataObject.IsUserWebfontsAvailable
            };
        }

        public override string ToString()
        {
            // Embeds the foundry's own ToString, so the output nests the foundry's id, state flags
            // and name.
            return $"{base.ToString()}, " + 
                   $"{nameof(Name)}: {Name}, {nameof(Foundry)}: {Foundry}, {nameof(StylesCount)}: {StylesCount}";
        }
    }
}
