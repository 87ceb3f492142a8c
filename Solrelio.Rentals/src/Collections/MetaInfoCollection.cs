/*
 * Groups meta info items under a key built from their font family and optional font ID, keeping
 * one item per intent under each key; GetMetaInfo rebuilds the same key to return that per-intent
 * map, or null when none was stored.
 */
using System.Collections.Generic;
using Solrelio.API.Common.DataObjects.Fonts;

namespace Solrelio.Rentals.Collections
{
    public class MetaInfoCollection : Dictionary<string, Dictionary<MetaInfoIntent, MetaInfoItemDataObject>>
    {
        public MetaInfoCollection(IEnumerable<MetaInfoItemDataObject> dataObjectList)
        {
            foreach (var dataObject in dataObjectList)
            {
                var key = GetKeyForMetaInfoItem(dataObject);

                if (!ContainsKey(key))
                {
                    this[key] = new Dictionary<MetaInfoIntent, MetaInfoItemDataObject>(2);
                }

                // This is an indexer assignment, so a later item with the same key and intent
                // replaces the earlier one.
                this[key][dataObject.Intent] = dataObject;
            }
        }

        public Dictionary<MetaInfoIntent, MetaInfoItemDataObject> GetMetaInfo(string fontFamilyId, string fontId = null)
        {
            var key = GetKeyForMetaInfoItem(fontFamilyId, fontId);

            Dictionary<MetaInfoIntent, MetaInfoItemDataObject> foundDictionary;

            return TryGetValue(key, out foundDictionary) ? foundDictionary : null;
        }

        private string GetKeyForMetaInfoItem(MetaInfoItemRequestObject dataObject)
        {
            return GetKeyForMetaInfoItem(dataObject.FontFamilyId, dataObject.FontId);
        }

        private string GetKeyForMetaInfoItem(string fontFamilyId, string fontId = null)
        {
            // For example, family "a" with font "b" gives "a.b", while a null font gives "a.",
            // which is trimmed to "a". Family-only items therefore match family-only lookups.
            return $"{fontFamilyId}.{fontId}".TrimEnd('.');
        }
    }
}
