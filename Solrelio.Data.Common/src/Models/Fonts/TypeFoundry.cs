/*
 * Holds a type foundry model and copies each field of a foundry data object into it, returning
 * null for a null input. FontFamily uses this to build its nested foundry.
 */
using Solrelio.API.Common.DataObjects.Fonts;
using ServiceStack.DataAnnotations;

namespace Solrelio.Data.Common.Models.Fonts
{
    //-------------------------------------------------------------------------

    public class TypeFoundry : ModelBase
    {
        //---------------------------------------------------------------------

        public string Name { get; set; }

        public string ColorString { get; set; }

        public int Style { get; set; }

        public string Logo { get; set; }

        public string LogoRetina { get; set; }

        /// <summary>
        /// Both counts are copied as given, not computed from any loaded families or fonts.
        /// </summary>
        public int FontFamiliesCount { get; set; }

        public int FontsCount { get; set; }

        //---------------------------------------------------------------------

        public static TypeFoundry CreateFromDataObject(TypeFoundryDataObject dataObject)
        {
            if (dataObject == null)
                return null;

            // RecordState is copied, so ModelBase's IsAvailable, IsDeleted and IsHidden reflect
            // the data object's state.
            return new TypeFoundry
            {
                Id = dataObject.Id,
                RecordState = dataObject.RecordState,

                Name = dataObject.Name,
                ColorString = dataObject.ColorString,
                Style = dataObject.Style,

                Logo = dataObject.Logo,
                LogoRetina = dataObject.LogoRetina,

                FontFamiliesCount = dataObject.FontFamiliesCount,
                FontsCount = dataObject.FontsCount
            };
        }

        public override string ToString()
        {
            return base.ToString() + ", " + $"{nameof(Name)}: {Name}";
        }
    }
}
