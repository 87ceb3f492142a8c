/*
 * Font entry from a synchronisation list, keyed by font id, with trial, auto-renew and
 * availability flags, a checksum, an install name and an optional expiry timestamp.
 */
using System;
using Belvodex.Commons.Data;
using Solrelio.API.Common.Collections;
using Newtonsoft.Json;

namespace Solrelio.API.Common.DataObjects.Users
{
	public sealed class SynchronizationItemDataObject : DataObjectBase, IIdentifiedCollectionItem
	{
		/// <summary>
		/// Overrides the inherited Id so it binds to the fontID key instead of id for this type.
		/// </summary>
		[JsonProperty(PropertyName = "fontID")]
		public override string Id { get; set; }

		[JsonProperty(PropertyName = "trial")]
		public int FlagTrial { get; set; }

		public bool IsTrial => FlagTrial == 1;

		[JsonProperty(PropertyName = "fontName")]
		public string FontName { get; set; }

		[JsonProperty(PropertyName = "fontExtension")]
		public string FontExtension { get; set; }

		[JsonProperty(PropertyName = "fontInstallName")]
		public string FontInstallName { get; set; }

		[JsonProperty(PropertyName = "checksum")]
		public string Checksum { get; set; }

		[JsonProperty(PropertyName = "available")]
		public int FlagAvailable { get; set; }

		[JsonProperty(PropertyName = "autoRenew")]
		public int FlagAutoRenew { get; set; }

		public bool IsAutoRenew => FlagAutoRenew == 1;

		[JsonProperty(PropertyName = "expires")]
		public long? ExpiresTimestamp { get; set; }

		[JsonProperty(PropertyName = "count")]
		public int Count { get; set; }

		/// <summary>
		/// Derived from ExpiresTimestamp on each read.
		/// </summary>
		public DateTime? ExpiresTime => DateTimeHelpers.CreateFromUnixTimestamp(ExpiresTimestamp);

		/// <summary>
		/// Availability comes from the available flag instead of recordState, and deleted and
		/// hidden are both its negation, so an item with available 0 reports deleted and hidden at
		/// once.
		/// </summary>
		public override bool IsAvailable => FlagAvailable == 1;

		public override bool IsDeleted => !IsAvailable;

		public override bool IsHidden => !IsAvailable;

		public override string ToString()
		{
			return $"{base.ToString()}, Id: {Id}, FontName: {FontName}, {nameof(IsAvailable)}: {IsAvailable}";
		}
	}
}
