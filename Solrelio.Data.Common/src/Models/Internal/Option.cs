/*
 * A key and untyped value pair mapped to the Options table, with both defaulting to null when the
 * constructor gets no arguments. Unlike the other models it does not derive from ModelBase, so it
 * has no Id or record state.
 */
using ServiceStack.DataAnnotations;

namespace Solrelio.Data.Common.Models.Internal
{
    //---------------------------------------------------------------------

    [Alias("Options")]
    public class Option
    {
        //---------------------------------------------------------------------

        public string Key { get; set; }

        public object Value { get; set; }

        //---------------------------------------------------------------------

        public Option(string key = null, object value = null)
        {
            Key = key;
            Value = value;
        }
    }
}
