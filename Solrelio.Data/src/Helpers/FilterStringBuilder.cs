using System.Collections.Generic;
using System.Linq;
using Solrelio.Data.Common.Collections;
using Newtonsoft.Json;

namespace Solrelio.Data.Helpers
{
    public static class FilterStringBuilder
    {
        public static string Build(params IFilterNodeRef[] filterNodes)
        {
            return Build(filterNodes.AsEnumerable());
        }

        public static string Build(IEnumerable<IFilterNodeRef> filterNodes)
        {
            // Computes the JSON fitler string needed for filtering on the API.
            // From the Solrelio API documentation:
	//			{foundry_name:["AC","AD","AF"],language_name:["ENG"]}
            // The dictionary keys are FilterNodeRef.Slug, and the list is FilterNodeRef.ApiId.
            var filtersDictionary = new Dictionary<string, List<string>>();

            foreach (var filterNodeRef in filterNodes)
            {
                // Null entries are skipped, so an empty or all-null input gives "{}".
                if (filterNodeRef == null) continue;
                if (!filtersDictionary.ContainsKey(filterNodeRef.Slug))
                {
                    filtersDictionary[filterNodeRef.Slug] = new List<string>();
                }
                // Repeated ApiIds under one slug are kept as separate entries, not merged.
                filtersDictionary[filterNodeRef.Slug].Add(filterNodeRef.ApiId);
            }

            return JsonConvert.SerializeObject(filtersDictionary);
        }
    }
}
