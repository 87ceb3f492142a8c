/*
 * Acts as a typed reference to another data object, where T records only the kind of object
 * referred to.
 */
using System;
using Solrelio.API.Common.Collections;
using Newtonsoft.Json;

namespace Solrelio.API.Common.DataObjects.Common
{
    /// <summary>
    /// This class declares no Id or IsAvailable, so the members IIdentifiedCollectionItem needs
    /// must come from DataObjectBase.
    /// </summary>
    public class RefDataObject<T> : DataObjectBase, IIdentifiedCollectionItem
    {
        [JsonIgnore]
        public Type RefType
        {
            // Computed from T, not stored, and kept out of JSON.
            get { return typeof(T); }
        }
    }
}
