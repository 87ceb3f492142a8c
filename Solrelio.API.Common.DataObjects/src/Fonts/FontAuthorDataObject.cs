/*
 * Font author record whose full Name doubles as the suggestion text, which is kept out of JSON
 * serialisation.
 */
using Newtonsoft.Json;

namespace Solrelio.API.Common.DataObjects.Fonts
{
	public class FontAuthorDataObject : DataObjectBase, ISuggestableDataObject
	{
		public string Name { get; set; }

		public string FirstName { get; set; }

		public string LastName { get; set; }


		[JsonIgnore]
		public string SuggestionText => Name;


		public override string ToString()
		{
			return base.ToString() + ", Name: " + Name + ", FirstName: " + FirstName + ", LastName: " + LastName;
		}
	}
}
