/*
 * Carries the details of a completed rental action to RentalActionPerformed subscribers; each
 * property is read-only and set once by the constructor.
 */
using System;

namespace Solrelio.Rentals
{
	public class RentalActionEventArgs : EventArgs
	{
		public string? FontFamilyId { get; }
		public string? FontId { get; }
		public bool? IsTrial { get; }
		public bool? IsAutoRenew { get; }
		public bool? IsAutoUpgrade { get; }
		public string[]? ShareEmails { get; }

		/// <summary>
		/// Only fontFamilyId is required. RentalService never passes isAutoUpgrade or shareEmails,
		/// and its web-font actions pass only the two ids, so the other values stay null there.
		/// </summary>
		public RentalActionEventArgs(string? fontFamilyId,
									 string? fontId = null,
									 bool? isTrial = null,
									 bool? isAutoRenew = null,
									 bool? isAutoUpgrade = null,
									 string[]? shareEmails = null)
		{
			FontFamilyId = fontFamilyId;
			FontId = fontId;
			IsTrial = isTrial;
			IsAutoRenew = isAutoRenew;
			IsAutoUpgrade = isAutoUpgrade;
			ShareEmails = shareEmails;
		}
	}
}
