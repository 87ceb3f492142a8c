/*
 * Value type describing one search, built from free text or from a suggestion. SearchRequest turns
 * it into a query string, and a tag id takes precedence over type and text.
 */
using Solrelio.Data.Common;

namespace Solrelio.UI.Common.Support
{
    public struct SearchInfo
    {
        public string TagId;
        public string Text;
        public string Type;

        public string SearchRequest
        {
            get
            {
                // Example: TagId "42" gives "tagID:42" whatever Text and Type hold. Without a tag,
                // Type "foundry" and Text "Sans" give "foundry:Sans", and a null Type gives just
                // "Sans".
                if (TagId != null)
                    return "tagID:" + TagId;
                
                return Type == null ? Text : Type + ":" + Text;
            }
        }

        public SearchInfo(string text, string type = null, string tagId = null)
        {
            this.TagId = tagId;
            this.Text = text;
            this.Type = type;
        }

        public SearchInfo(ISuggestableItem suggestable)
        {
            this.TagId = null;
            this.Text = suggestable.Text;
            this.Type = suggestable.Type;

            // Only suggestions whose Type is exactly "tag" carry their Id over. A null suggestable
            // throws NullReferenceException on the first member access.
            if (suggestable.Type == "tag")
                this.TagId = suggestable.Id;
        }

        public override string ToString()
        {
            if (this.TagId == null)
                return "Text: " + this.Text + ", Type: " + this.Type;

            return "Text: " + this.Text + ", TagId: " + this.TagId;
        }
    }
}
