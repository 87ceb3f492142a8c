/*
 * Mutable request that RentalService.HandleRentalActionRequestAsync routes by ActionType, either
 * to the modal rental dialog or to the save-and-download flow. The other properties carry the font
 * ids and display details that flow reads, such as FontName, which becomes the suggested zip file
 * name and appears in the result message.
 */
using Belvodex.MVVM.Core;
using Solrelio.API.Common.DataObjects.Fonts;
using Solrelio.Rentals.Dialogs;

namespace Solrelio.Rentals
{
	/// <summary>
	/// Request model for initiating rental actions (e.g. modal rental dialog,
	/// download).
	/// </summary>
	public class RentalActionRequest
	{
		public RentalActionTypes ActionType { get; set; }
		public MetaInfoIntent? MetaIntent { get; set; }

		public string? FontFamilyId { get; set; }
		public string? FontId { get; set; }

		public bool IsAutoRenew { get; set; }

		public string? FontName { get; set; }
		public string? FileExtension { get; set; }
		public int StylesCount { get; set; } = 1;
		public string[]? ShareEmails { get; set; }
		public string? RemovedEmail { get; set; }

		public FontRentalDialogViewModel.RentalActionDelegateAsync? ActionDelegateAsync { get; set; }
		public object? ActionDelegateParameter { get; set; }

		/// <summary>
		/// Sets only the routing type and ids; the remaining properties are meant to be set
		/// afterwards, for example with an object initializer.
		/// </summary>
		public RentalActionRequest(RentalActionTypes actionType, string? fontFamilyId, string? fontId = null)
		{
			ActionType = actionType;
			FontFamilyId = fontFamilyId;
			FontId = fontId;
		}
	}
}
