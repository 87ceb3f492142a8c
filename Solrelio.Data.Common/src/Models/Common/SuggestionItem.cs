/*
 * Builds the read-only items shown in a suggestion list, either from a stored Suggestion or as a
 * search-all entry for a type. Group names in both cases come from SuggestionTypes with the plural
 * label.
 */
using Belvodex.Gettext.Utilities;

namespace Solrelio.Data.Common.Models.Common
{ 
    //-------------------------------------------------------------------------

    public class SuggestionItem : ISuggestableItem
    {
        //---------------------------------------------------------------------

        public string Id { get; private set; }

        public string Type { get; private set; }

        public string Text { get; private set; }

        public string DisplayText { get; private set; }

        public string GroupName { get; private set; }

        public bool IsSearchAllItem { get; private set; }

        //---------------------------------------------------------------------

        public static SuggestionItem CreateSearchAllSuggestionItem(string type)
        {
            // A search-all item has no Id. Its text is the translated Search All pattern filled
            // with the plural type name, giving "Search All Fonts..." for font-family when
            // untranslated.
            var typeName = SuggestionTypes.GetNameForType(type);

            return new SuggestionItem
            {
                Type = type,
                Text = Translator.TranslateFormat("Search All {0}...", typeName),
                GroupName = SuggestionTypes.GetNameForType(type),
                IsSearchAllItem = true
            };
        }

        public static SuggestionItem CreateFromModel(Suggestion model)
        {
            if (model == null)
                return null;

            // Text is trimmed, so model.Text must not be null. Id is the API id, not the
            // type-prefixed storage Id.
            return new SuggestionItem
            {
                Id = model.ApiId,
                Type = model.Type,

                Text = model.Text.Trim(),
                GroupName = SuggestionTypes.GetNameForType(model.Type)
            };
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
