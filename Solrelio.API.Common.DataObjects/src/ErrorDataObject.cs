/*
 * Error payload from a response's error field: a numeric code, display text, and optional retry,
 * redirect and action hints.
 */
using Solrelio.API.Common.Support;

namespace Solrelio.API.Common.DataObjects
{
	public class ErrorDataObject
	{
		public int Code { get; set; }

		/// <summary>
		/// Casts Code without a range check, so an unknown code yields an undefined enum value
		/// rather than failing.
		/// </summary>
		public ApiCallErrors Error => (ApiCallErrors) Code;

		public string Title { get; set; }

		public string Message { get; set; }

		public int? ShouldRetry { get; set; }

		public string RedirectTo { get; set; }

		public string ActionTitle { get; set; }

		public string ActionLink { get; set; }

		public int? ActionLinkOpensInExternalBrowser { get; set; }

		public override string ToString()
		{
			return string.Format("{0}: {1}, {2}: {3}, {4}: {5}", 
				nameof(Code), Code, 
				nameof(Title), Title,
				nameof(Message), Message);
		}

	}
}
