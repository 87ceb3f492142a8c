/*
 * Holds a tag's name and title, and offers the name as the text for suggestions.
 */
using Newtonsoft.Json;

namespace Solrelio.API.Common.DataObjects.Common
{
    public class TagDataObject : DataObjectBase, ISuggestableDataObject
    {
        public string Name { get; set; }

        public string Title { get; set; }

        [JsonIgnore]
        public string SuggestionText
        {
            get { return Name; }
        }
    }
}
