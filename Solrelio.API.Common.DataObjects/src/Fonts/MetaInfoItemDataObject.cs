/*
 * Extends the meta-info request object with what is shown for an action: titles, subtitle, modal
 * text and notes. It also holds an integer flag that says whether the action is enabled.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Solrelio.API.Common.DataObjects.Fonts
{
    public class MetaInfoItemDataObject : MetaInfoItemRequestObject
    {
        [JsonProperty(PropertyName = "actionEnabled")] public int FlagActionEnabled { get; set; }

        public string ActionTitle { get; set; }

        public string ActionSubtitle { get; set; }

        public string Subtitle { get; set; }
        public string ModalContentText { get; set; }

        public IList<string> Notes { get; set; }

        [JsonIgnore]
        public bool IsActionEnabled
        {
            // True only when the flag is exactly 1.
            get { return FlagActionEnabled == 1; }
        }

        public override string ToString()
        {
            // Leaves out ModalContentText and Notes, and prints the enabled state as a boolean
            // instead of the raw flag.
            return base.ToString() + ", ActionTitle: " + this.ActionTitle + ", ActionSubtitle: " + this.ActionSubtitle + ", " + string.Format( "{0}: {1}, {2}: {3}", "Subtitle", this.Subtitle, "IsActionEnabled", this.IsActionEnabled );
        }
    }
}
