/*
 * Describes one entry of a suggestion list: its id, text, type and group name, and whether it is
 * the search-all entry rather than a real match.
 */
namespace Solrelio.Data.Common
{ 
    //-------------------------------------------------------------------------

    public interface ISuggestableItem
    {
        //---------------------------------------------------------------------

        string Id { get; }

        string Text { get; }

        //---------------------------------------------------------------------

        string Type { get; }

        string GroupName { get; }

        //---------------------------------------------------------------------

        bool IsSearchAllItem { get; }
    }
}
