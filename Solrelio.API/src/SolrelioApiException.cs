/*
 * Exception carrying the fields of a server error object: code, title, retry and redirect hints,
 * and an optional action link. It is built either from a plain message or from an ErrorDataObject,
 * copying each field. Its ToString appends the code, the code's enum name and the title to the
 * base text.
 */
using System;
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.Support;

namespace Solrelio.API
{
    public class SolrelioApiException : Exception
    {
        public int Code { get; }

        /// <summary>
        /// Plain cast with no range check: a code with no matching ApiCallErrors member still
        /// yields a value, which ToString prints as the bare number.
        /// </summary>
        public ApiCallErrors Error => (ApiCallErrors) Code;

        public string Title { get; }

        /// <summary>
        /// Stored as int; a missing value in the error object becomes 0.
        /// </summary>
        public int ShouldRetry { get; }

        public string RedirectTo { get; }

        public string ActionTitle { get; }

        public string ActionLink { get; }

        /// <summary>
        /// Stored as int; a missing value in the error object becomes 0.
        /// </summary>
        public int ActionLinkOpensInExternalBrowser { get; }

        public SolrelioApiException() {}

        public SolrelioApiException(string message) : base(message) {}

        public SolrelioApiException(string message, Exception innerException) : base(message, innerException) {}

        /// <summary>
        /// A null errorDataObject (an error body that did not deserialize) leaves every field at
        /// its default.
        /// </summary>
        public SolrelioApiException(ErrorDataObject errorDataObject) : base(errorDataObject?.Message)
        {
            if (errorDataObject == null)
            {
                return;
            }
            Code                                = errorDataObject.Code;
            Title                               = errorDataObject.Title;
            ShouldRetry                         = errorDataObject.ShouldRetry ?? 0;
            RedirectTo                          = errorDataObject.RedirectTo;
            ActionTitle                         = errorDataObject.ActionTitle;
            ActionLink                          = errorDataObject.ActionLink;
            ActionLinkOpensInExternalBrowser    = errorDataObject.ActionLinkOpensInExternalBrowser ?? 0;
        }

        public override string ToString() => $"{base.ToString()}, {nameof(Code)}: {Code}, {nameof(Error)}: {Error}, {nameof(Title)}: {Title}";
    }
}
