/*
 * Marks a data object that can supply text for suggestions.
 */
namespace Solrelio.API.Common.DataObjects
{
    public interface ISuggestableDataObject : IDataObject
    {
        string SuggestionText { get; }
    }
}
