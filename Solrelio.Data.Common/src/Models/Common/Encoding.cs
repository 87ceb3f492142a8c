/*
 * Maps an encoding data object to an Encoding model and builds a Language model for each of its
 * languages. The Languages list is marked Ignore, so it is not stored with the encoding row. Each
 * language instead carries its own EncodingId.
 */
using System.Collections.Generic;
using Solrelio.API.Common.DataObjects.Common;
using ServiceStack.DataAnnotations;

namespace Solrelio.Data.Common.Models.Common
{ 
    //-------------------------------------------------------------------------

    [Alias("Encodings")]
    public class Encoding : ModelBase
    {
        //---------------------------------------------------------------------

        [Ignore]
        public IList<Language> Languages { get; set; } = new List<Language>();

        //---------------------------------------------------------------------

        public string Name { get; set; }
        
        //---------------------------------------------------------------------

        public static Encoding CreateFromDataObject(EncodingDataObject dataObject)
        {
            var result = new Encoding
            {
                Id = dataObject.Id,
                RecordState = dataObject.RecordState,

                Name = dataObject.Name
            };

            // The encoding is built first because each language's Id and EncodingId are taken from
            // result.Id. The data object's Languages collection must not be null.
            foreach (var languageDataObject in dataObject.Languages)
            {
                var language = Language.CreateFromDataObject(languageDataObject, result);
                result.Languages.Add(language);
            }

            return result;
        }

        public override string ToString()
        {
            return $"{base.ToString()}, {nameof(Name)}: {Name}, #Languages: {Languages?.Count}";
        }
    }
}
