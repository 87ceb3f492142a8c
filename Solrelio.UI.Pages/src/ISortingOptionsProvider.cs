/*
 * Sort choices as pairs of key and label, plus the key currently selected.
 */
using System.Collections.Generic;

namespace Solrelio.UI.Pages
{
	public interface ISortingOptionsProvider
	{
		IList<KeyValuePair<string, string>> SortingOptions { get; }
		string SortingKey { get; set; }
	}
}
