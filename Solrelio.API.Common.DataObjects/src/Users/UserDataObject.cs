/*
 * User profile: email, names, website link and a display name with a fallback.
 */
using Newtonsoft.Json;

namespace Solrelio.API.Common.DataObjects.Users
{
	public class UserDataObject : DataObjectBase
	{
		private string _displayName;

		[JsonProperty(PropertyName = "email")]
		public string Email { get; set; }

		[JsonProperty(PropertyName = "firstName")]
		public string FirstName { get; set; }

		[JsonProperty(PropertyName = "lastName")]
		public string LastName { get; set; }


		[JsonProperty(PropertyName = "displayName")]
		public string DisplayName
		{
			// Only null triggers the fallback: with no displayName, FirstName A and LastName B
			// give "A B"; an empty string stays empty, and missing names leave a lone space.
			get => this._displayName ?? (this.FirstName + " " + this.LastName);
			set { this._displayName = value; }
		}

		[JsonProperty(PropertyName = "link")]
		public string Website { get; set; }

		public override string ToString()
		{
			return $"Id: {Id}, Email: {Email}, FirstName: {FirstName}, LastName: {LastName}";
		}
	}
}
