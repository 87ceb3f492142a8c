/*
 * Describes an encoding by name together with the languages it covers, and prints a short summary
 * of both.
 */
using System.Collections.Generic;

namespace Solrelio.API.Common.DataObjects.Common
{
    public class EncodingDataObject : DataObjectBase
    {
        public string Name { get; set; }

        public IList<LanguageDataObject> Languages { get; set; }

        /// <summary>
        /// Reports the language count as 0 when Languages is null.
        /// </summary>
        public override string ToString()
        { return string.Format( "{0}, {1}: {2}, #Languages: {3}", base.ToString(), "Name", Name, Languages?.Count ?? 0 ); }
    }
}
