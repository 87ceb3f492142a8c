/*
 * Request item naming an intent plus the font family, optional font and optional emails it applies
 * to; the intent travels as a number in JSON.
 */
using Newtonsoft.Json;

namespace Solrelio.API.Common.DataObjects.Fonts
{
	public class MetaInfoItemRequestObject
	{
		[JsonProperty(PropertyName = "intent")]
		public int IntentValue { get; set; }

		/// <summary>
		/// Typed view over IntentValue; both directions cast without range checks, and JsonIgnore
		/// keeps it from being serialised a second time.
		/// </summary>
		[JsonIgnore]
		public MetaInfoIntent Intent
		{
			get => (MetaInfoIntent) IntentValue;
			set => IntentValue = (int) value;
		}

		[JsonProperty(PropertyName = "fontFamilyID")]
		public string FontFamilyId { get; set; }

		[JsonProperty(PropertyName = "fontID")]
		public string FontId { get; set; }

		[JsonProperty(PropertyName = "intentEmails")]
		public string[] IntentEmails { get; set; }

		public MetaInfoItemRequestObject()
		{
		}

		public MetaInfoItemRequestObject(MetaInfoIntent intent, string fontFamilyId, string fontId = null)
		{
			Intent = intent;
			FontFamilyId = fontFamilyId;
			FontId = fontId;
		}


		public override string ToString()
		{
			return $"{nameof(Intent)}: {Intent}, {nameof(FontFamilyId)}: {FontFamilyId}, {nameof(FontId)}: {FontId}";
		}
	}
}
