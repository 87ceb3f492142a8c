/*
 * Builds view-model messages that ask for an update of the breadcrumbs, the search info or the
 * error display. Types flags which payload properties hold data. Each factory sets one flag and
 * fills only the matching properties. The detail view model posts the breadcrumbs kind after it
 * loads a collection.
 */
using System;
using Belvodex.Gettext.Utilities;
using Belvodex.MVVM.Messages;
using Solrelio.API.Common.DataObjects;
using Solrelio.UI.Common.Support;
using Tuple = System.Tuple<System.Windows.Input.ICommand, string>;

namespace Solrelio.UI.Pages.Messages
{
	public class UpdateMainWindowMessage : IViewModelMessage
	{
		/// <summary>
		/// The values are bits and can be combined; for example, Breadcrumbs | ErrorMessage is 5.
		/// </summary>
		[Flags]
		public enum UpdateTypes
		{
			None = 0,
			Breadcrumbs = 1 << 0,
			SearchInfo = 1 << 1,
			ErrorMessage = 1 << 2,
		}

		public UpdateTypes Types { get; set; }
		public SearchInfo? SearchInfo { get; set; }
		public Tuple[] Breadcrumbs { get; set; }
		public string ErrorMessage { get; set; }
		public string ErrorTitle { get; set; } = Translator.Translate("Error");
		public int ErrorCode { get; set; }

		public static UpdateMainWindowMessage CreateBreadcrumbsUpdateMessage(Tuple[] breadcrumbs)
		{
			return new UpdateMainWindowMessage
				{
					Types       = UpdateTypes.Breadcrumbs,
					Breadcrumbs = breadcrumbs
				};
		}

		public static UpdateMainWindowMessage CreateSearchUpdateMessage(SearchInfo? searchInfo)
		{
			return new UpdateMainWindowMessage
				{
					Types      = UpdateTypes.SearchInfo,
					SearchInfo = searchInfo
				};
		}

		/// <summary>
		/// Falls back to a default title and message when errorDataObject or its fields are null,
		/// and uses -1 as the code when there is no error object.
		/// </summary>
		public static UpdateMainWindowMessage CreateErrorMessageUpdateMessage(ErrorDataObject errorDataObject)
		{
			return new UpdateMainWindowMessage
				{
					Types        = UpdateTypes.ErrorMessage,
					ErrorTitle   = errorDataObject?.Title ?? Translator.Translate("Error"),
					ErrorMessage = errorDataObject?.Message ?? Translator.Translate("Unexpected error occurred."),
					ErrorCode    = errorDataObject?.Code ?? -1
				};
		}

		/// <summary>
		/// Unlike the overload above, this one keeps errorMessage as given, even when it is null.
		/// Only the title gets the default "Error".
		/// </summary>
		public static UpdateMainWindowMessage CreateErrorMessageUpdateMessage(string errorMessage, string errorTitle = null, int errorCode = -1){
			return new UpdateMainWindowMessage
			{
				Types        = UpdateTypes.ErrorMessage,
				ErrorTitle   = errorTitle ?? Translator.Translate("Error"),
				ErrorMessage = errorMessage,
				ErrorCode    = errorCode
			};
		}
	}
}
