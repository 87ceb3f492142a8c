/*
 * Base for server records: an id plus a numeric record state, from which the availability flags
 * and ToString are derived.
 */
using Newtonsoft.Json;

namespace Solrelio.API.Common.DataObjects
{
	public class DataObjectBase : IDataObject
	{
		/// <summary>
		/// Values map by position to recordState: 0 Available, 1 Deleted, 2 Hidden; any other
		/// number leaves all three flags false.
		/// </summary>
		public enum RecordStates
		{
			Available,
			Deleted,
			Hidden
		}

		[JsonProperty(PropertyName = "id")]
		public virtual string Id { get; set; }

		[JsonProperty(PropertyName = "recordState")]
		public virtual int RecordState { get; set; }

		public virtual bool IsAvailable => RecordState == (int) RecordStates.Available;

		public virtual bool IsDeleted => RecordState == (int) RecordStates.Deleted;

		public virtual bool IsHidden => RecordState == (int) RecordStates.Hidden;

		public override string ToString()
		{
			return string.Format("{0}: {1}, {2}: {3}, {4}: {5}", 
				nameof(Id), Id, 
				nameof(IsHidden), IsHidden, 
				nameof(IsDeleted), IsDeleted);
		}
	}
}
