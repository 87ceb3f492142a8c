/*
 * Maps a language data object into a Language row scoped to one encoding. The model's Id combines
 * the encoding Id with the language's own Id, so one language id can repeat across encodings
 * without key clashes. LanguageId keeps the original id.
 */
using Solrelio.API.Common.DataObjects.Common;
using ServiceStack.DataAnnotations;

namespace Solrelio.Data.Common.Models.Common
{
    //-------------------------------------------------------------------------

    [Alias("Languages")]
    public class Language : ModelBase
    {
        //---------------------------------------------------------------------

        public string LanguageId { get; set; }

        public string EncodingId { get; set; }

        //---------------------------------------------------------------------

        public string Name { get; set; }

        public string ISO { get; set; }

        //---------------------------------------------------------------------

        [Ignore]
        public Encoding Encoding { get; set; }

        //---------------------------------------------------------------------

        public static Language CreateFromDataObject(LanguageDataObject dataObject, Encoding encoding)
        {
            // The encoding must be non-null and already carry its Id. Only EncodingId is filled
            // here; the Encoding navigation property stays null.
            return new Language
            {
                Id = CreateId(dataObject, encoding),
                RecordState = dataObject.RecordState,

                LanguageId = dataObject.Id,
                EncodingId = encoding.Id,
                Name = dataObject.Name,
                ISO = dataObject.ISO
            };
        }

        public static string CreateId(LanguageDataObject dataObject, Encoding encoding)
        {
            // For example, encoding Id "e1" and language Id "en" give "e1-en".
            return encoding.Id + "-" + dataObject.Id;
        }

        public override string ToString()
        {
            return base.ToString() + ", " +
                   $"{nameof(EncodingId)}: {EncodingId}, " +
                   $"{nameof(Name)}: {Name}, {nameof(ISO)}: {ISO}";
        }
    }
}
