/*
 * Maps any suggestable data object to a stored Suggestion row tagged with a type string.
 */
using Solrelio.API.Common.DataObjects;
using ServiceStack.DataAnnotations;

namespace Solrelio.Data.Common.Models.Common
{ 
    //-------------------------------------------------------------------------

    [Alias("Suggestions")]
    public class Suggestion : ModelBase
    {
        //---------------------------------------------------------------------

        public string ApiId { get; set; }

        public string Type { get; set; }

        public string Text { get; set; }

        //---------------------------------------------------------------------

        public static Suggestion CreateFromDataObject(string type, ISuggestableDataObject dataObject)
        {
            // Id is prefixed with the type so that objects of different kinds sharing an API id
            // get distinct keys. For example, type "author" and id "42" give "author/42", while
            // ApiId keeps "42".
            return new Suggestion
            {
                Id = type + "/" + dataObject.Id,
                ApiId = dataObject.Id,
                RecordState = dataObject.RecordState,

                Type = type,
                Text = dataObject.SuggestionText
            };
        }

        public override string ToString()
        {
            return base.ToString() + ", " +
                   $"{nameof(Type)}: {Type}, {nameof(Text)}: {Text}";
        }
    }
}
